/*
 * Shows WPF's open or save file dialog, according to the kind of settings given.
 */
using Microsoft.Win32;

namespace RoleSettingApp.Interactions;

public class CommonFileDialogService : ICommonFileDialogService
{
    public bool ShowDialog(CommonFileDialogSettingBase settings)
    {
        FileDialog dialog = settings switch
        {
            OpenFileDialogSettings open => new OpenFileDialog
            {
                Multiselect = open.MultiSelect,
                ReadOnlyChecked = open.ReadOnlyChecked,
                ShowReadOnly = open.ShowReadOnly,
            },
            SaveFileDialogSettings save => new SaveFileDialog
            {
                OverwritePrompt = save.OverwritePrompt,
                CreatePrompt = save.CreatePrompt,
            },
            _ => throw new ArgumentException(null, nameof(settings)),
        };
        dialog.Filter = settings.Filter;
        dialog.Title = settings.Title;
        dialog.FileName = settings.FileName;
        if (dialog.ShowDialog() != true)
        {
            return false;
        }
        settings.FileName = dialog.FileName;
        return true;
    }
}
