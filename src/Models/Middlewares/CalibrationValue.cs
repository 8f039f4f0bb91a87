/*
 * The calibration on the wire: baseline, markers, camera points, result, floor marker, flip mode and the action to take.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class CalibrationValue
{
    [JsonPropertyName("baselineDistance")]
    public int BaselineDistance { get; set; }

    [JsonPropertyName("action")]
    public string? Action { get; set; }

    [JsonPropertyName("floorMarkerId")]
    public int FloorMarkerId { get; set; }

    [JsonPropertyName("flipMode")]
    public string? FlipMode { get; set; }

    [JsonPropertyName("markers")]
    public List<MarkerValue>? Markers { get; set; }

    [JsonPropertyName("cameras")]
    public List<CalibrationCameraValue>? Cameras { get; set; }

    [JsonPropertyName("overheadCameras")]
    public List<CalibrationCameraValue>? OverheadCameras { get; set; }

    [JsonPropertyName("calibrationResult")]
    public CalibrationResultValue? CalibrationResult { get; set; }
}
