// Stand-in for WPF's System.Windows.Threading.Dispatcher (tests only): it runs what it is given on
// the thread whose synchronization context it captured, or at once where there is none.
using System.Threading;

namespace System.Windows.Threading;

public sealed class Dispatcher
{
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;
    private readonly Thread _thread = Thread.CurrentThread;

    public static Dispatcher CurrentDispatcher => new();

    public void Invoke(Action callback)
    {
        if (_context is null || Thread.CurrentThread == _thread)
        {
            callback();
        }
        else
        {
            _context.Send(_ => callback(), null);
        }
    }
}
