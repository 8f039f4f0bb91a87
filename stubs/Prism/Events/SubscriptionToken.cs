// Stand-in for Prism's SubscriptionToken: identifies one subscription to a PubSubEvent.
namespace Prism.Events;

public sealed class SubscriptionToken
{
}
