// A dialog service for tests: records each dialog asked for and answers it with the given result.
using Prism.Services.Dialogs;

namespace RoleSettingApp.Tests.Support;

public class RecordingDialogService : IDialogService
{
    public List<(string Name, IDialogParameters? Parameters)> Shown { get; } = [];

    public ButtonResult Answer { get; set; } = ButtonResult.OK;

    public void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback)
    {
        lock (Shown)
        {
            Shown.Add((name, parameters));
        }
        callback?.Invoke(new DialogResult(Answer));
    }
}
