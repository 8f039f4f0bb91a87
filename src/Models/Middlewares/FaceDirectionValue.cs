/*
 * A follower's face-direction composition settings.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class FaceDirectionValue
{
    [JsonPropertyName("sensitivity")]
    public int? Sensitivity { get; set; }

    [JsonPropertyName("strength")]
    public int? Strength { get; set; }

    [JsonPropertyName("frontComposition")]
    public string? FrontComposition { get; set; }
}
