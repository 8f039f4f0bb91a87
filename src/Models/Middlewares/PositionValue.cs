using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 登録カメラの座標情報を格納するクラス
/// </summary>
public class PositionValue
{
    /// <summary>
    /// X座標のプロパティ
    /// </summary>
    [JsonPropertyName("x")]
    public int? X { get; set; }

    /// <summary>
    /// Y座標のプロパティ
    /// </summary>
    [JsonPropertyName("y")]
    public int? Y { get; set; }

    /// <summary>
    /// Z座標のプロパティ
    /// </summary>
    [JsonPropertyName("z")]
    public int? Z { get; set; }
}
