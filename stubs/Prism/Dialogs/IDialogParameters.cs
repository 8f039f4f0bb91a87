// Stand-in for Prism's IDialogParameters: the values passed into and out of a dialog.
namespace Prism.Services.Dialogs;

public interface IDialogParameters
{
    /// <summary>
    /// Returns the value stored under the key, or default(T) when there is none.
    /// </summary>
    T GetValue<T>(string key);
}
