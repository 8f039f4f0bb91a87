// Stand-in for Prism's DryIoc PrismApplication: the application base that builds the container and
// shows the shell.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.DryIoc;

/// <summary>
/// On startup raises the Startup event, then creates the container with the event aggregator (one
/// for the application), the dialog service and the container itself registered, lets the
/// application register its types, and shows the shell it creates as the main window. View models
/// wired by ViewModelLocator come from this container.
/// </summary>
public abstract class PrismApplication : Application
{
    public IContainerProvider Container { get; private set; } = null!;

    protected abstract Window CreateShell();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        var container = new ReflectionContainer();
        container.RegisterInstance(typeof(IContainerProvider), container);
        container.RegisterInstance(typeof(IContainerRegistry), container);
        container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
        container.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
        Container = container;
        ViewModelLocator.SetViewModelFactory(container.Resolve);

        RegisterTypes(container);

        var shell = CreateShell();
        MainWindow = shell;
        shell.Show();
    }
}
