// Stand-in for Microsoft.Xaml.Behaviors: the collections of behaviors and triggers of an element.
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Attaches each object added to the element that owns the collection, and detaches each one removed.
/// </summary>
public sealed class AttachableCollection<T> : FreezableCollection<T> where T : AttachableObject
{
    private readonly DependencyObject _owner;

    internal AttachableCollection(DependencyObject owner)
    {
        _owner = owner;
        ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (T item in e.OldItems ?? Array.Empty<T>())
        {
            item.Detach();
        }
        foreach (T item in e.NewItems ?? Array.Empty<T>())
        {
            item.Attach(_owner);
        }
    }
}
