/*
 * Save-dialog options on the shared file-dialog settings: an overwrite warning, on by default, and
 * a create warning, off by default.
 */
namespace RoleSettingApp.Interactions;

public class SaveFileDialogSettings : CommonFileDialogSettingBase
{
    /// <summary>
    ///     ファイル名存在時の警告の可否
    /// </summary>
    public bool OverwritePrompt { get; set; } = true;

    /// <summary>
    ///     ファイル未存在時の警告の可否
    /// </summary>
    public bool CreatePrompt { get; set; }
}
