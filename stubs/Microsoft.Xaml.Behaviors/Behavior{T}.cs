// Stand-in for Microsoft.Xaml.Behaviors' Behavior<T>: a behavior of elements of type T.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

public abstract class Behavior<T> : Behavior where T : DependencyObject
{
    /// <summary>
    /// The element the behavior is attached to; null before attaching and after detaching.
    /// </summary>
    protected T AssociatedObject { get; private set; } = null!;

    internal override void Attach(DependencyObject associatedObject)
    {
        AssociatedObject = (T)associatedObject;
        OnAttached();
    }

    internal override void Detach()
    {
        OnDetaching();
        AssociatedObject = null!;
    }
}
