// Stand-in for Microsoft.Xaml.Behaviors' TriggerBase: a trigger that runs its actions.
using System.Windows;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Holds the actions written inside it in XAML; they are kept in a property so that they share the
/// trigger's DataContext.
/// </summary>
[ContentProperty(nameof(Actions))]
public abstract class TriggerBase : AttachableObject
{
    private static readonly DependencyPropertyKey _actionsPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(Actions), typeof(FreezableCollection<TriggerAction>), typeof(TriggerBase), new PropertyMetadata(null));

    public static readonly DependencyProperty ActionsProperty = _actionsPropertyKey.DependencyProperty;

    protected TriggerBase()
    {
        SetValue(_actionsPropertyKey, new FreezableCollection<TriggerAction>());
    }

    public FreezableCollection<TriggerAction> Actions => (FreezableCollection<TriggerAction>)GetValue(ActionsProperty);

    protected void InvokeActions(object? parameter)
    {
        foreach (var action in Actions)
        {
            action.Invoke(parameter);
        }
    }
}
