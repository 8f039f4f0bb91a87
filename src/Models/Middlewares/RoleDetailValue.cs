/*
 * One role on the wire: id, name, post and the settings of that post.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RoleDetailValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("post")]
    public string? Post { get; set; }

    [JsonPropertyName("free")]
    public FreeValue? Free { get; set; }

    [JsonPropertyName("fix")]
    public FixValue? Fix { get; set; }

    [JsonPropertyName("follower")]
    public FollowerValue? Follower { get; set; }
}
