// Stand-in for System.Windows.Forms.KeyEventArgs (tests only): one key event, which a handler may
// mark handled.
namespace System.Windows.Forms;

public class KeyEventArgs : EventArgs
{
    /// <summary>
    /// The low 16 bits of the key data are the key code; the bits above carry the modifiers.
    /// </summary>
    private const int _keyCodeMask = 0xFFFF;

    private readonly Keys _keyData;

    public KeyEventArgs(Keys keyData)
    {
        _keyData = keyData;
    }

    public Keys KeyCode => (Keys)((int)_keyData & _keyCodeMask);

    /// <summary>
    /// Set by a handler that has acted on the key, so that the key goes no further.
    /// </summary>
    public bool Handled { get; set; }
}
