// Stand-in for Prism's PubSubEvent<TPayload>: an event with a payload that handlers subscribe to.
namespace Prism.Events;

/// <summary>
/// Publish calls every handler subscribed when it starts, synchronously on the publishing thread, so a
/// handler may unsubscribe while the event is being published.
/// </summary>
public class PubSubEvent<TPayload>
{
    private readonly List<KeyValuePair<SubscriptionToken, Action<TPayload>>> _subscriptions = new();

    public SubscriptionToken Subscribe(Action<TPayload> action)
    {
        var token = new SubscriptionToken();
        lock (_subscriptions)
        {
            _subscriptions.Add(new(token, action));
        }
        return token;
    }

    public void Unsubscribe(SubscriptionToken token)
    {
        lock (_subscriptions)
        {
            _subscriptions.RemoveAll(s => s.Key == token);
        }
    }

    public void Publish(TPayload payload)
    {
        KeyValuePair<SubscriptionToken, Action<TPayload>>[] snapshot;
        lock (_subscriptions)
        {
            snapshot = _subscriptions.ToArray();
        }
        foreach (var subscription in snapshot)
        {
            subscription.Value(payload);
        }
    }
}
