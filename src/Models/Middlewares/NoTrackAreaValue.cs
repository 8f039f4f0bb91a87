/*
 * A no-track area in centimetres.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class NoTrackAreaValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("shape")]
    public string? Shape { get; set; }

    [JsonPropertyName("width")]
    public int Width { get; set; }

    [JsonPropertyName("height")]
    public int Height { get; set; }

    [JsonPropertyName("horizontalOffset")]
    public int HorizontalOffset { get; set; }

    [JsonPropertyName("verticalOffset")]
    public int VerticalOffset { get; set; }
}
