// Stand-in for WPF's System.Windows.Threading.DispatcherObject (tests only): an object bound to
// the dispatcher of the thread that made it.
namespace System.Windows.Threading;

public abstract class DispatcherObject
{
    protected DispatcherObject()
    {
        Dispatcher = Dispatcher.CurrentDispatcher;
    }

    public Dispatcher Dispatcher { get; }
}
