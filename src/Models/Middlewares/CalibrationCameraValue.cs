/*
 * A camera's calibration points.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class CalibrationCameraValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("points")]
    public List<PanTiltPointValue>? Points { get; set; }
}
