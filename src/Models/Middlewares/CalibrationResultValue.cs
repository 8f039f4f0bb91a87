/*
 * The result of the last calibration run.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class CalibrationResultValue
{
    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("lastCompletedTime")]
    public long? LastCompletedTime { get; set; }
}
