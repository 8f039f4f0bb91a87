/*
 * Shapes for reading object-detection results with System.Text.Json: a list of per-camera results,
 * each holding detected objects with a box and a score.
 */
namespace RoleSettingApp.Models
{
    using System.Text.Json.Serialization;
    using System.Collections.Generic;

    public class VisualizationDetectionValue
    {
        [JsonPropertyName("detection")]
        public List<DetectionResultValue> Detections { get; set; }
    }

    public class DetectionResultValue
    {
        [JsonPropertyName("cameraId")]
        public int CameraId { get; set; }

        [JsonPropertyName("objects")]
        public List<DetectionDataValue> Objects { get; set; }
    }

    public class DetectionDataValue
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        /// <summary>
        /// Box and Score start as empty instances, so an object whose JSON lacks these keys still
        /// has non-null values with zero fields.
        /// </summary>
        [JsonPropertyName("box")]
        public DetectionDataBoxValue Box { get; set; } = new DetectionDataBoxValue();

        [JsonPropertyName("score")]
        public DetectionDataScoreValue Score { get; set; } = new DetectionDataScoreValue();
    }

    public class DetectionDataBoxValue
    {
        [JsonPropertyName("x")]
        public double X { get; set; }

        [JsonPropertyName("y")]
        public double Y { get; set; }

        /// <summary>
        /// The short JSON keys w and h map to Width and Height.
        /// </summary>
        [JsonPropertyName("w")]
        public double Width { get; set; }

        [JsonPropertyName("h")]
        public double Height { get; set; }
    }

    public class DetectionDataScoreValue
    {
        [JsonPropertyName("level")]
        public int Level { get; set; }

        /// <summary>
        /// Defaults to an empty string when the JSON has no status key.
        /// </summary>
        [JsonPropertyName("status")]
        public string Status { get; set; } = string.Empty;
    }
}
