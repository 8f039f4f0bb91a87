/*
 * Wraps the device type string under the JSON key "type".
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class DeviceTypeValue
{
    [JsonPropertyName("type")]
    public string Type { get; set; }
}
