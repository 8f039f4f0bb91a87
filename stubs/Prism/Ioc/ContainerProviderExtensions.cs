// Stand-in for Prism's IContainerProvider extensions: the typed forms of Resolve.
namespace Prism.Ioc;

public static class ContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

    public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
}
