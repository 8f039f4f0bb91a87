// Stand-in for Prism's DialogResult: a button result with optional parameters.
namespace Prism.Services.Dialogs;

public class DialogResult : IDialogResult
{
    public DialogResult()
        : this(ButtonResult.None)
    {
    }

    public DialogResult(ButtonResult result)
        : this(result, new DialogParameters())
    {
    }

    public DialogResult(ButtonResult result, IDialogParameters parameters)
    {
        Result = result;
        Parameters = parameters;
    }

    public ButtonResult Result { get; }

    public IDialogParameters Parameters { get; }
}
