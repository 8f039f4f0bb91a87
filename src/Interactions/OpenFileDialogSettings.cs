/*
 * Open-dialog options layered on the shared file-dialog settings: multiple selection, and the
 * read-only checkbox's visibility and initial state.
 */
namespace RoleSettingApp.Interactions;

public class OpenFileDialogSettings : CommonFileDialogSettingBase
{
    /// <summary>
    ///     ファイル複数選択の可否
    /// </summary>
    public bool MultiSelect { get; set; }

    /// <summary>
    ///     読み取り専用のチェック状態
    /// </summary>
    public bool ReadOnlyChecked { get; set; }

    /// <summary>
    ///     読み取り専用チェックボックス表示の可否
    /// </summary>
    public bool ShowReadOnly { get; set; }
}
