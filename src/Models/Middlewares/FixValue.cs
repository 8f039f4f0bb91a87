/*
 * The fixed pan, tilt and zoom of a fix role.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class FixValue
{
    [JsonPropertyName("pan")]
    public int? Pan { get; set; }

    [JsonPropertyName("tilt")]
    public int? Tilt { get; set; }

    [JsonPropertyName("zoom")]
    public int? Zoom { get; set; }
}
