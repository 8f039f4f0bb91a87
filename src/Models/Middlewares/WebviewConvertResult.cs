/*
 * Holds the result of a coordinate conversion as returned by CameraProtocol.GetConvertResult: a
 * success flag and DestinationPixel entries keyed by string. PixelList starts empty and stays
 * empty if nothing is added.
 */
namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// Webview座標変換処理で、変換した座標を格納したクラスです
/// </summary>
public class WebviewConvertResult : IConvertResult, ICameraAccessResult
{
    /// <summary>
    /// 座標を格納するプロパティです
    /// </summary>
    public Dictionary<string, DestinationPixel> PixelList { get; set; } = new();

    public WebviewConvertResult(bool isSuccess)
    {
        this.IsSuccess = isSuccess;
    }

    /// <summary>
    /// 成功/失敗フラグ
    /// </summary>
    public bool IsSuccess { get; set; }
}
