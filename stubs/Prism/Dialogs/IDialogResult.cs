// Stand-in for Prism's IDialogResult: what a closed dialog hands to the caller's callback.
namespace Prism.Services.Dialogs;

public interface IDialogResult
{
    ButtonResult Result { get; }

    IDialogParameters Parameters { get; }
}
