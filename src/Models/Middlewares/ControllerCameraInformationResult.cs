/*
 * Reports a camera-information read through ICameraAccessResult. The constructor sets the success
 * flag, which can still be changed afterwards, and an error message can be attached when the read
 * fails.
 */
namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 単開カメラ情報取得結果
/// </summary>
public class ControllerCameraInformationResult : ICameraAccessResult
{
    public ControllerCameraInformationResult(bool isSuccess)
    {
        this.IsSuccess = isSuccess;
    }

    /// <summary>
    /// 成功/失敗フラグ
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// 処理結果がNGの場合のエラーメッセージ
    /// </summary>
    public string? ErrorMessage { get; set; }
}
