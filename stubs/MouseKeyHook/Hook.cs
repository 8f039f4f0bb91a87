// Stand-in for MouseKeyHook's Hook: the entry point that installs the system-wide hook.
namespace Gma.System.MouseKeyHook;

public static class Hook
{
    /// <summary>
    /// Installs a low-level keyboard hook on the calling thread, which must run a message loop; its
    /// events are raised on that thread for keys pressed in any application.
    /// </summary>
    public static IKeyboardMouseEvents GlobalEvents() => new GlobalKeyboardHook();
}
