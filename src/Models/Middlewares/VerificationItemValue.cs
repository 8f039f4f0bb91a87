/*
 * A prerequisite verification item: its result, the recommended range and the verdict.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class VerificationItemValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("result")]
    public ResultValue? Result { get; set; }

    [JsonPropertyName("recommended")]
    public RecommendedValue? Recommended { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }
}
