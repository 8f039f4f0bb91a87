using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// カメラの一覧を格納するクラス
/// </summary>
public class GetCamerasValue
{
    /// <summary>
    /// 登録しているカメラを格納するプロパティ
    /// </summary>
    [JsonPropertyName("cameras")]
    public List<GetCameraValue> Cameras { get; set; }
}
