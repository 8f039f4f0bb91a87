// Stand-in for Prism's ButtonResult: how a dialog was closed.
namespace Prism.Services.Dialogs;

public enum ButtonResult
{
    None = 0,
    OK = 1,
    Cancel = 2,
    Abort = 3,
    Retry = 4,
    Ignore = 5,
    Yes = 6,
    No = 7,
}
