/*
 * Reports the result of taking control of a camera through ICameraAccessResult. The constructor
 * sets the success flag, which stays settable, and error text can be attached when the attempt
 * fails.
 */
namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// 単開カメラ制御権取得
/// </summary>
public class AssignControllerToCameraResult : ICameraAccessResult
{
    public AssignControllerToCameraResult(bool isSuccess)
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
