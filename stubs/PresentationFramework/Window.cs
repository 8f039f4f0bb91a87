// Stand-in for WPF's System.Windows.Window (tests only): a window that is never shown here.
namespace System.Windows;

public class Window
{
}
