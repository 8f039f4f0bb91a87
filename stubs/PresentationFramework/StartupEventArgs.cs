// Stand-in for WPF's System.Windows.StartupEventArgs (tests only).
namespace System.Windows;

public class StartupEventArgs : EventArgs
{
}
