/*
 * Shows an open or save file dialog from its settings.
 */
namespace RoleSettingApp.Interactions;

public interface ICommonFileDialogService
{
    /// <summary>
    /// True when the user confirmed; the chosen file is then in the settings' FileName.
    /// </summary>
    bool ShowDialog(CommonFileDialogSettingBase settings);
}
