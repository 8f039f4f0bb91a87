// Stand-in for Prism's IDialogService extensions: the short form of ShowDialog.
namespace Prism.Services.Dialogs;

public static class DialogServiceExtensions
{
    public static void ShowDialog(this IDialogService dialogService, string name) => dialogService.ShowDialog(name, null, null);
}
