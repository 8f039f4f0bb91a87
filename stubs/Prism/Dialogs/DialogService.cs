// Stand-in for Prism's DialogService: each call builds a modal window around the named view.
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs;

/// <summary>
/// Resolves the view registered under the dialog name, gives it its view model if it has none, and
/// shows it in a new window owned by the active one. RequestClose sets the result and closes the
/// window when CanCloseDialog allows; on close the view model hears OnDialogClosed, then the callback
/// gets the result (ButtonResult.None when no result was requested).
/// </summary>
internal sealed class DialogService : IDialogService
{
    private readonly IContainerProvider _container;

    public DialogService(IContainerProvider container)
    {
        _container = container;
    }

    public void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback)
    {
        var content = (FrameworkElement)_container.Resolve(typeof(object), name);
        if (content.DataContext is null)
        {
            ViewModelLocator.AutoWire(content);
        }
        var viewModel = (IDialogAware)content.DataContext!;

        var window = new Window
        {
            Content = content,
            DataContext = viewModel,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive),
        };
        window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));

        IDialogResult? result = null;
        Action<IDialogResult> requestClose = r =>
        {
            result = r;
            window.Close();
        };
        window.Loaded += (_, _) => viewModel.RequestClose += requestClose;
        window.Closing += (_, e) => e.Cancel = !viewModel.CanCloseDialog();
        window.Closed += (_, _) =>
        {
            viewModel.RequestClose -= requestClose;
            viewModel.OnDialogClosed();
            callback?.Invoke(result ?? new DialogResult());
            window.DataContext = null;
            window.Content = null;
        };

        viewModel.OnDialogOpened(parameters ?? new DialogParameters());
        window.ShowDialog();
    }
}
