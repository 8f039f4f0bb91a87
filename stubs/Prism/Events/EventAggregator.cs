// Stand-in for Prism's EventAggregator: keeps one instance of each event type.
namespace Prism.Events;

public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, object> _events = new();

    public TEventType GetEvent<TEventType>() where TEventType : new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out var existing))
            {
                existing = new TEventType()!;
                _events.Add(typeof(TEventType), existing);
            }
            return (TEventType)existing;
        }
    }
}
