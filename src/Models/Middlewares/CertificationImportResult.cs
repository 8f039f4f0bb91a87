/*
 * Reports a certificate import result through ICameraAccessResult as a success flag, with error
 * text that is set only on failure.
 */
namespace RoleSettingApp.Models.Middlewares;

public class CertificationImportResult : ICameraAccessResult
{
    /// <summary>
    /// 成功/失敗フラグ
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// 処理結果がNGの場合のエラーメッセージ
    /// </summary>
    public string? ErrorMessage { get; set; }
}
