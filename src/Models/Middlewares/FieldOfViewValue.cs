/*
 * The cameras' fields of view.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class FieldOfViewValue
{
    /// <summary>
    /// Null when a reply lacks "cameras"; each entry names its camera by CameraId.
    /// </summary>
    [JsonPropertyName("cameras")]
    public List<FieldOfView>? Cameras { get; set; }
}
