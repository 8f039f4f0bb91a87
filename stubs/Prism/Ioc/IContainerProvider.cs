// Stand-in for Prism's IContainerProvider: resolves instances from the application's container.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);

    object Resolve(Type type, string name);
}
