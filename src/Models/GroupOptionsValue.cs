/*
 * JSON shapes for group options: a type with start and end points, each point holding a base
 * string and an optional nullable index.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models;

public class GroupPointValue
{
    [JsonPropertyName("base")]
    public string Base { get; set; }

    [JsonPropertyName("index")]
    public int? Index { get; set; }

}

public class GroupOptionsValue
{
    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("startPoint")]
    public GroupPointValue StartPoint { get; set; }

    [JsonPropertyName("endPoint")]
    public GroupPointValue EndPoint { get; set; }
}
