// Stand-in for WPF's System.Windows.Application (tests only): the running application, which the
// first instance made becomes, with its dispatcher and shutdown.
using System.Windows.Threading;

namespace System.Windows;

public class Application : DispatcherObject
{
    public Application()
    {
        Current ??= this;
    }

    public static Application? Current { get; private set; }

    public Window? MainWindow { get; set; }

    public bool IsShutdown { get; private set; }

    public void Shutdown() => IsShutdown = true;

    protected virtual void OnStartup(StartupEventArgs e)
    {
    }
}
