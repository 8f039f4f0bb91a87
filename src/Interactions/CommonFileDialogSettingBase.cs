/*
 * The settings shared by the open and save file dialogs: filter, title, and the file name, which
 * the dialog writes back when the user confirms.
 */
namespace RoleSettingApp.Interactions;

public class CommonFileDialogSettingBase
{
    public string Filter { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;
}
