/*
 * JSON shapes for the camera controller's per-camera automation settings and licence status,
 * mapped to camelCase names through System.Text.Json attributes. Cameras are sent and received as
 * a list under "cameras", each entry holding an id and an autoControl string.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    public class GetMcoCameraValue
    {
        [JsonPropertyName("cameraId")]
        public int CameraId { get; set; }

        [JsonPropertyName("autoControl")]
        public string AutoControl { get; set; } = string.Empty;
    }

    public class PostMcoCamera
    {
        /// <summary>
        /// Stays null when not set or absent from the JSON, unlike AutoControl, which defaults to
        /// an empty string.
        /// </summary>
        [JsonPropertyName("cameras")]
        public List<PostMcoCameraValue> Cameras { get; set; }
    }

    public class PostMcoCameraValue
    {
        [JsonPropertyName("cameraId")]
        public int CameraId { get; set; }

        [JsonPropertyName("autoControl")]
        public string AutoControl { get; set; } = string.Empty;
    }

    public class GetMcoCamerasValue
    {
        [JsonPropertyName("cameras")]
        public List<GetMcoCameraValue> Cameras { get; set; }
    }

    /// <summary>
    /// Every licence field, the dates included, stays a string as received; nothing here parses or
    /// validates it.
    /// </summary>
    public class McoLicenseValue
    {
        [JsonPropertyName("status")]
        public string LicenseStatusType { get; set; }

        [JsonPropertyName("model")]
        public string LicenseModelType { get; set; }

        [JsonPropertyName("feature")]
        public string FeatureType { get; set; }

        [JsonPropertyName("startDate")]
        public string LicenseStartDate { get; set; }

        [JsonPropertyName("endDate")]
        public string LicenseEndDate { get; set; }
    }
}
