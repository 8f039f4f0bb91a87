// Loads the stand-ins of WindowsBase and PresentationFramework (stubs/) from beside the tests, so
// that the middlewares, which touch Point, Size and Application.Current, run here. The runtime's
// own WindowsBase is an older facade, so the stand-ins go into a context of its own.
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace RoleSettingApp.Tests.Support;

public static class WpfStandInLoader
{
    [ModuleInitializer]
    public static void Initialize()
    {
        var wpf = new AssemblyLoadContext("wpf");
        AssemblyLoadContext.Default.Resolving += (context, name) =>
            name.Name is "WindowsBase" or "PresentationFramework"
                ? wpf.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "wpf", name.Name + ".dll"))
                : null;
        StartApplication();
    }

    /// <summary>
    /// Makes the running application that Application.Current gives the middlewares; a method of
    /// its own, so that it is compiled once the stand-ins can be found.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void StartApplication() => _ = new System.Windows.Application();
}
