/*
 * A minimum and a maximum.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RangeValue
{
    [JsonPropertyName("minimum")]
    public double? Minimum { get; set; }

    [JsonPropertyName("maximum")]
    public double? Maximum { get; set; }
}
