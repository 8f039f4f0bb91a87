/*
 * A verification result: a distance or an angle.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class ResultValue
{
    [JsonPropertyName("distance")]
    public double? Distance { get; set; }

    [JsonPropertyName("angle")]
    public double? Angle { get; set; }
}
