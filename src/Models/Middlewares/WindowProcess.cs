/*
 * Tells whether this program's window is the foreground window.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RoleSettingApp.Models.Middlewares
{
    public class WindowProcess : IWindowProcess
    {
        public static WindowProcess Instance { get; } = new();

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        public bool IsAppActive()
        {
            GetWindowThreadProcessId(GetForegroundWindow(), out var processId);
            return processId == (uint)Environment.ProcessId;
        }
    }
}
