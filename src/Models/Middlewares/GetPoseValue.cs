/*
 * A pose device: its connection, address, pan and tilt.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class GetPoseValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("connectionStatus")]
    public string? ConnectionStatus { get; set; }

    [JsonPropertyName("address")]
    public AddressValue? Address { get; set; }

    [JsonPropertyName("pan")]
    public int? Pan { get; set; }

    [JsonPropertyName("tilt")]
    public int? Tilt { get; set; }
}
