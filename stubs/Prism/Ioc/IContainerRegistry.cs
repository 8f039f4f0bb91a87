// Stand-in for Prism's IContainerRegistry: registers types and instances with the application's container.
namespace Prism.Ioc;

public interface IContainerRegistry
{
    /// <summary>
    /// Each resolve of <paramref name="from"/> builds a new <paramref name="to"/>.
    /// </summary>
    IContainerRegistry Register(Type from, Type to);

    IContainerRegistry Register(Type from, Type to, string name);

    /// <summary>
    /// The first resolve builds the type and later ones return that instance.
    /// </summary>
    IContainerRegistry RegisterSingleton(Type type);

    IContainerRegistry RegisterSingleton(Type from, Type to);

    IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);

    IContainerRegistry RegisterInstance(Type type, object instance);

    IContainerRegistry RegisterInstance(Type type, object instance, string name);
}
