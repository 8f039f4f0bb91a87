/*
 * A calibration point: the pan and tilt at which a camera sees a marker.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class PanTiltPointValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("pan")]
    public int? Pan { get; set; }

    [JsonPropertyName("tilt")]
    public int? Tilt { get; set; }

    [JsonPropertyName("action")]
    public string? Action { get; set; }
}
