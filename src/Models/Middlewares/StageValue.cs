/*
 * The stage in centimetres.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class StageValue
{
    [JsonPropertyName("width")]
    public int Width { get; set; }

    [JsonPropertyName("height")]
    public int Height { get; set; }

    [JsonPropertyName("horizontalOffset")]
    public int HorizontalOffset { get; set; }

    [JsonPropertyName("verticalOffset")]
    public int VerticalOffset { get; set; }
}
