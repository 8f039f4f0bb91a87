// Stand-in for Prism's IDialogService: shows the dialogs registered by name.
namespace Prism.Services.Dialogs;

public interface IDialogService
{
    /// <summary>
    /// Shows the view registered under the name in a modal window and returns once it has closed,
    /// after the callback has been given the result.
    /// </summary>
    void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback);
}
