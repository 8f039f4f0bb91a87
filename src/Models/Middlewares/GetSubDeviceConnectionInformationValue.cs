/*
 * Holds only the sub-device's connection status string from a registered camera's JSON.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// サブデバイスの接続情報取得
/// </summary>
public class GetSubDeviceConnectionInformationValue
{
    [JsonPropertyName("connectionStatus")]
    public string ConnectionStatus { get; set; }
}
