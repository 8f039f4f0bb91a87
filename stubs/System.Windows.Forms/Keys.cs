// Stand-in for System.Windows.Forms.Keys (tests only): the keys the keyboard shortcuts read, with
// their Windows virtual-key codes.
namespace System.Windows.Forms;

public enum Keys
{
    ControlKey = 0x11,
    Menu = 0x12,
    Left = 0x25,
    Right = 0x27,
    D0 = 0x30,
    D1 = 0x31,
    D2 = 0x32,
    D3 = 0x33,
    D4 = 0x34,
    D5 = 0x35,
    D6 = 0x36,
    D7 = 0x37,
    D8 = 0x38,
    D9 = 0x39,
    Q = 0x51,
    T = 0x54,
    LWin = 0x5B,
    RWin = 0x5C,
    NumPad0 = 0x60,
    NumPad1 = 0x61,
    NumPad2 = 0x62,
    NumPad3 = 0x63,
    NumPad4 = 0x64,
    NumPad5 = 0x65,
    NumPad6 = 0x66,
    NumPad7 = 0x67,
    NumPad8 = 0x68,
    NumPad9 = 0x69,
    LControlKey = 0xA2,
    RControlKey = 0xA3,
    LMenu = 0xA4,
    RMenu = 0xA5,
}
