/*
 * Holds the JSON connection details of a registration request: address, guest flag, port and
 * credentials. Its nullable members read as null when a field is missing.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// カメラの接続情報取得
/// </summary>
public class PostConnectionInformationValue
{
    [JsonPropertyName("address")]
    public AddressValue Address { get; set; }

    [JsonPropertyName("isGuest")]
    public bool? IsGuest { get; set; }

    [JsonPropertyName("port")]
    public int? Port { get; set; }

    [JsonPropertyName("username")]
    public string UserName { get; set; }

    [JsonPropertyName("password")]
    public string Password { get; set; }
}
