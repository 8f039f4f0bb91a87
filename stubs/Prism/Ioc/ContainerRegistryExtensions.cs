// Stand-in for Prism's IContainerRegistry extensions: the typed forms of the registrations and the
// registration of dialogs.
using Prism.Mvvm;

namespace Prism.Ioc;

public static class ContainerRegistryExtensions
{
    public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        => registry.Register(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom
        => registry.Register(typeof(TFrom), typeof(TTo), name);

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        => registry.RegisterSingleton(typeof(T));

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry, Func<IContainerProvider, object> factoryMethod)
        => registry.RegisterSingleton(typeof(T), factoryMethod);

    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        => registry.RegisterInstance(typeof(T), instance!);

    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance, string name)
        => registry.RegisterInstance(typeof(T), instance!, name);

    /// <summary>
    /// Registers the view as the dialog of that name, with its view model type given.
    /// </summary>
    public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry registry, string name)
    {
        registry.Register(typeof(object), typeof(TView), name);
        ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
    }

    /// <summary>
    /// Registers the view as the dialog of that name; its view model is found by name.
    /// </summary>
    public static void RegisterDialog<TView>(this IContainerRegistry registry, string name)
        => registry.Register(typeof(object), typeof(TView), name);
}
