// Stand-in for the DryIoc container behind Prism: a small container that builds types by reflection.
using System.Reflection;

namespace Prism.Ioc;

/// <summary>
/// Resolves registered types and instances, by name where one was given, and builds unregistered
/// concrete classes too. A type is built with its public constructor that has the most parameters it
/// can fill: each parameter is resolved, or gets its default value when it is optional and its type is
/// neither registered nor a concrete class.
/// </summary>
internal sealed class ReflectionContainer : IContainerProvider, IContainerRegistry
{
    private readonly Dictionary<(Type Type, string? Name), Func<object>> _factories = new();

    public IContainerRegistry Register(Type from, Type to) => Add(from, null, () => Build(to));

    public IContainerRegistry Register(Type from, Type to, string name) => Add(from, name, () => Build(to));

    public IContainerRegistry RegisterSingleton(Type type) => RegisterSingleton(type, type);

    public IContainerRegistry RegisterSingleton(Type from, Type to) => RegisterSingleton(from, _ => Build(to));

    public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
    {
        var instance = new Lazy<object>(() => factoryMethod(this));
        return Add(type, null, () => instance.Value);
    }

    public IContainerRegistry RegisterInstance(Type type, object instance) => Add(type, null, () => instance);

    public IContainerRegistry RegisterInstance(Type type, object instance, string name) => Add(type, name, () => instance);

    public object Resolve(Type type) => _factories.TryGetValue((type, null), out var factory) ? factory() : Build(type);

    public object Resolve(Type type, string name) => _factories[(type, name)]();

    private ReflectionContainer Add(Type type, string? name, Func<object> factory)
    {
        _factories[(type, name)] = factory;
        return this;
    }

    private bool CanResolve(Type type)
        => _factories.ContainsKey((type, null)) || (type.IsClass && !type.IsAbstract && type != typeof(string));

    private object Build(Type type)
    {
        foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
        {
            var parameters = constructor.GetParameters();
            if (parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
            {
                return constructor.Invoke(parameters.Select(ResolveParameter).ToArray());
            }
        }
        throw new InvalidOperationException($"No constructor of {type} can be filled from the container.");
    }

    private object? ResolveParameter(ParameterInfo parameter)
        => CanResolve(parameter.ParameterType) ? Resolve(parameter.ParameterType) : parameter.DefaultValue;
}
