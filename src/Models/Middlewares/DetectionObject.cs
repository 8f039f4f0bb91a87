/*
 * A person the EdgeBox detects on the stage, with its position in centimetres.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    public class DetectionObject
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("position")]
        public PositionValue? Position { get; set; }
    }
}
