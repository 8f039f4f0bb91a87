/*
 * The detected objects.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class DetectionObjectsValue
{
    [JsonPropertyName("detectionObjects")]
    public List<DetectionObject>? DetectionObjects { get; set; }
}
