using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// カメラ登録のPOSTに使用するモデル
/// </summary>
public class PostCamera
{
    /// <summary>
    /// 登録するカメラの一覧を保持するプロパティ
    /// </summary>
    [JsonPropertyName("cameras")]
    public List<PostCameraValue> Cameras { get; set; }
}
