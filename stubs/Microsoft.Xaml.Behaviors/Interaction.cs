// Stand-in for Microsoft.Xaml.Behaviors' Interaction: the attached Behaviors and Triggers collections.
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Each collection is created on first read and kept in a property of the element, which gives the
/// behaviors and triggers in it the element's DataContext.
/// </summary>
public static class Interaction
{
    // Registered under other names than Behaviors and Triggers so that XAML fills the collections
    // through GetBehaviors and GetTriggers.
    private static readonly DependencyProperty _behaviorsProperty =
        DependencyProperty.RegisterAttached("BehaviorCollection", typeof(AttachableCollection<Behavior>), typeof(Interaction));

    private static readonly DependencyProperty _triggersProperty =
        DependencyProperty.RegisterAttached("TriggerCollection", typeof(AttachableCollection<TriggerBase>), typeof(Interaction));

    public static AttachableCollection<Behavior> GetBehaviors(DependencyObject obj) => GetCollection<Behavior>(obj, _behaviorsProperty);

    public static AttachableCollection<TriggerBase> GetTriggers(DependencyObject obj) => GetCollection<TriggerBase>(obj, _triggersProperty);

    private static AttachableCollection<T> GetCollection<T>(DependencyObject obj, DependencyProperty property) where T : AttachableObject
    {
        var collection = (AttachableCollection<T>?)obj.GetValue(property);
        if (collection is null)
        {
            collection = new AttachableCollection<T>(obj);
            obj.SetValue(property, collection);
        }
        return collection;
    }
}
