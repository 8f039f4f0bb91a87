// Stand-in for Prism's IEventAggregator: where view models find the events they publish and subscribe to.
namespace Prism.Events;

public interface IEventAggregator
{
    /// <summary>
    /// Returns this aggregator's one instance of the event type.
    /// </summary>
    TEventType GetEvent<TEventType>() where TEventType : new();
}
