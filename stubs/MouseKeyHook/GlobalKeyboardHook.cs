// Stand-in for MouseKeyHook's global hook: a WH_KEYBOARD_LL hook raising key events with the raw
// virtual-key code. The hook is installed on Windows only: elsewhere no global hook exists, so no
// key events come from the system.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook;

internal sealed class GlobalKeyboardHook : IKeyboardMouseEvents
{
    private const int _whKeyboardLl = 13;
    private const int _wmKeyDown = 0x0100;
    private const int _wmKeyUp = 0x0101;
    private const int _wmSysKeyDown = 0x0104;
    private const int _wmSysKeyUp = 0x0105;

    /// <summary>
    /// Kept in a field so that the delegate handed to Windows is not collected.
    /// </summary>
    private readonly HookProc _hookProc;
    private IntPtr _hookHandle;

    public GlobalKeyboardHook()
    {
        _hookProc = OnKeyboardEvent;
        _hookHandle = OperatingSystem.IsWindows() ? SetWindowsHookEx(_whKeyboardLl, _hookProc, GetModuleHandle(null), 0) : IntPtr.Zero;
    }

    private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

    public event KeyEventHandler? KeyDown;

    public event KeyEventHandler? KeyUp;

    public void Dispose()
    {
        if (_hookHandle != IntPtr.Zero)
        {
            UnhookWindowsHookEx(_hookHandle);
            _hookHandle = IntPtr.Zero;
        }
    }

    private IntPtr OnKeyboardEvent(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode >= 0)
        {
            // The first field of KBDLLHOOKSTRUCT is the virtual-key code.
            var e = new KeyEventArgs((Keys)Marshal.ReadInt32(lParam));
            var message = (int)wParam;
            if (message == _wmKeyDown || message == _wmSysKeyDown)
            {
                KeyDown?.Invoke(this, e);
            }
            else if (message == _wmKeyUp || message == _wmSysKeyUp)
            {
                KeyUp?.Invoke(this, e);
            }
            if (e.Handled)
            {
                return (IntPtr)1;
            }
        }
        return CallNextHookEx(_hookHandle, nCode, wParam, lParam);
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll")]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string? lpModuleName);
}
