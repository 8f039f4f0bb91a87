// Stand-in for Prism's BindableBase: the change-notifying base of the program's view models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm;

/// <summary>
/// Raises PropertyChanged, synchronously on the caller's thread, when a property is set to a new value.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Sets the field and raises PropertyChanged unless the value is equal to the current one.
    /// </summary>
    /// <returns>Whether the value changed.</returns>
    protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value))
        {
            return false;
        }
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
