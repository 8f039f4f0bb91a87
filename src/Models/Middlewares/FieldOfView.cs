/*
 * A camera's field of view as the EdgeBox reports it: orientation and angles in 1/100 degree,
 * length in centimetres.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    public class FieldOfView
    {
        [JsonPropertyName("cameraId")]
        public int CameraId { get; set; }

        [JsonPropertyName("orientation")]
        public OrientationValue? Orientation { get; set; }

        [JsonPropertyName("length")]
        public int? Length { get; set; }

        [JsonPropertyName("angle")]
        public FieldOfViewAngle? Angle { get; set; }
    }
}
