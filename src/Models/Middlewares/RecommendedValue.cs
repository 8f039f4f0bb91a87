/*
 * The recommended range of a verification item.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RecommendedValue
{
    [JsonPropertyName("minimum")]
    public double? Minimum { get; set; }

    [JsonPropertyName("maximum")]
    public double? Maximum { get; set; }
}
