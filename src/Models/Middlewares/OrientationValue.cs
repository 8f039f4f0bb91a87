using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 登録カメラの向きを格納するクラス
/// </summary>
public class OrientationValue
{
    /// <summary>
    /// roll座標のプロパティ
    /// </summary>
    [JsonPropertyName("roll")]
    public int? Roll { get; set; }

    /// <summary>
    /// pitch座標のプロパティ
    /// </summary>
    [JsonPropertyName("pitch")]
    public int? Pitch { get; set; }

    /// <summary>
    /// yaw座標のプロパティ
    /// </summary>
    [JsonPropertyName("yaw")]
    public int? Yaw { get; set; }
}
