/*
 * The horizontal and vertical view angles of a field of view, in 1/100 degree.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    public class FieldOfViewAngle
    {
        [JsonPropertyName("horizontal")]
        public double? Horizontal { get; set; }

        [JsonPropertyName("vertical")]
        public double? Vertical { get; set; }
    }
}
