// Stand-in for MouseKeyHook's IKeyboardMouseEvents: the key events of a hook; disposing removes the hook.
using System.Windows.Forms;

namespace Gma.System.MouseKeyHook;

public interface IKeyboardMouseEvents : IDisposable
{
    /// <summary>
    /// Raised for each key press, auto-repeats and system keys included; setting Handled swallows
    /// the key for every other application.
    /// </summary>
    event KeyEventHandler KeyDown;

    event KeyEventHandler KeyUp;
}
