// Stand-in for Microsoft.Xaml.Behaviors' EventTrigger: runs its actions when an event of the element fires.
using System.Reflection;
using System.Windows;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Listens to the element's event named EventName and passes each event's arguments to the actions.
/// </summary>
public class EventTrigger : TriggerBase
{
    private static readonly MethodInfo _onEventMethod =
        typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!;

    private DependencyObject? _source;
    private EventInfo? _event;
    private Delegate? _handler;

    public string EventName { get; set; } = string.Empty;

    internal override void Attach(DependencyObject associatedObject)
    {
        _source = associatedObject;
        _event = associatedObject.GetType().GetEvent(EventName)!;
        _handler = Delegate.CreateDelegate(_event.EventHandlerType!, this, _onEventMethod);
        _event.AddEventHandler(associatedObject, _handler);
    }

    internal override void Detach()
    {
        _event!.RemoveEventHandler(_source, _handler);
        _source = null;
        _event = null;
        _handler = null;
    }

    private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
}
