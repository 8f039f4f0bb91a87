/*
 * The role assigned to a virtual camera.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RelationshipValue
{
    [JsonPropertyName("virtualCameraId")]
    public int VirtualCameraId { get; set; }

    [JsonPropertyName("roleId")]
    public int RoleId { get; set; }
}
