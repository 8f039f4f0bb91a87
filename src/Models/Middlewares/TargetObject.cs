/*
 * The detected objects a camera is following.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    public class TargetObject
    {
        [JsonPropertyName("cameraId")]
        public int CameraId { get; set; }

        /// <summary>
        /// Starts empty rather than null, so a reply without "objectIds" deserialises to a camera
        /// following no objects.
        /// </summary>
        [JsonPropertyName("objectIds")]
        public List<int> ObjectIds { get; set; } = [];
    }
}
