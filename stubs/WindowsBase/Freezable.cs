// Stand-in for WPF's System.Windows.Freezable (tests only): an object that can be made read-only.
namespace System.Windows;

public abstract class Freezable
{
    public bool IsFrozen { get; private set; }

    public void Freeze() => IsFrozen = true;
}
