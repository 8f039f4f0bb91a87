/*
 * Shapes for reading a virtual-camera list with System.Text.Json, mapping the JSON keys cameraId
 * and name onto Id and CameraName.
 */
namespace RoleSettingApp.Models
{
    using System.Text.Json.Serialization;
    using System.Collections.Generic;

    public class VirtualCameraDetailValue
    {
        [JsonPropertyName("cameraId")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string CameraName { get; set; }
    }

    public class VirtualCamerasValue
    {
        [JsonPropertyName("virtualCameras")]
        public List<VirtualCameraDetailValue> VirtualCameras { get; set; }
    }
}
