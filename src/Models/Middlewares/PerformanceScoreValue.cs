/*
 * The analysis performance score: a level and whether it is stable.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class PerformanceScoreValue
{
    [JsonPropertyName("level")]
    public int Level { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }
}
