// Stand-in for Prism's IDialogAware: the view model side of a dialog shown by IDialogService. Left
// without nullable annotations, as that library is: implementers declare RequestClose with and
// without '?'.
#nullable disable
namespace Prism.Services.Dialogs;

public interface IDialogAware
{
    /// <summary>
    /// The dialog window's title, bound so that later changes show.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Asked whenever the window is about to close; false keeps it open.
    /// </summary>
    bool CanCloseDialog();

    void OnDialogClosed();

    /// <summary>
    /// Called before the window is shown, with empty parameters when the caller passed none.
    /// </summary>
    void OnDialogOpened(IDialogParameters parameters);

    /// <summary>
    /// Raised to close the dialog with a result; heeded once the window has loaded.
    /// </summary>
    event Action<IDialogResult> RequestClose;
}
