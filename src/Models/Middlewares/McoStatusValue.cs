/*
 * The EdgeBox status reply: the machine status and the analysis performance.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class McoStatusValue
{
    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("performance")]
    public PerformanceValue? Performance { get; set; }
}
