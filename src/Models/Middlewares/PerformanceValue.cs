/*
 * The analysis performance: frames per second and a score.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class PerformanceValue
{
    [JsonPropertyName("fps")]
    public double Fps { get; set; }

    [JsonPropertyName("score")]
    public PerformanceScoreValue? Score { get; set; }
}
