/*
 * Extends the posted connection fields with the MAC address, connection status and model name
 * returned when registered cameras are read back.
 */
using System.Text.Json.Serialization;
using static RoleSettingApp.Models.States.Standby;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// カメラの接続情報取得
/// </summary>
public class GetConnectionInformationValue : PostConnectionInformationValue
{
    [JsonPropertyName("macAddress")]
    public string MacAddress { get; set; }

    [JsonPropertyName("connectionStatus")]
    public string ConnectionStatus { get; set; }

    [JsonPropertyName("modelName")]
    public string ModelName { get; set; }
}
