/*
 * A calibration marker and its position.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class MarkerValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("position")]
    public PositionValue? Position { get; set; }
}
