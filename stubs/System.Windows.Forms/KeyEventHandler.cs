// Stand-in for System.Windows.Forms.KeyEventHandler (tests only): the handler of a key event.
namespace System.Windows.Forms;

public delegate void KeyEventHandler(object? sender, KeyEventArgs e);
