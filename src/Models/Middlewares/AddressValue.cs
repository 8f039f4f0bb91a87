using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 登録カメラのIPアドレスを格納するクラス
/// </summary>
public class AddressValue
{
    /// <summary>
    /// IPv4アドレスのプロパティ
    /// </summary>
    [JsonPropertyName("v4")]
    public string V4 { get; set; }

    /// <summary>
    /// IPv6アドレスのプロパティ
    /// </summary>
    [JsonPropertyName("v6")]
    public string V6 { get; set; }
}
