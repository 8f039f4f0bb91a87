// Loads the test stand-ins of WindowsBase, PresentationCore, PresentationFramework and
// System.Windows.Forms (stubs/) from beside the tests, so that the middlewares, which touch Point,
// Size, BitmapImage, Application.Current and the key types, run here. The runtime's own WindowsBase is an older facade, so the stand-ins go
// into a context of their own.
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
            name.Name is "WindowsBase" or "PresentationCore" or "PresentationFramework" or "System.Windows.Forms"
                ? wpf.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "wpf", name.Name + ".dll"))
                : null;
        StartApplication();
    }

    /// <summary>
    /// Makes the running application that Application.Current gives the middlewares; a method of
    /// its own, so that it is compiled once the stand-ins can be found.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void StartApplication() => _ = new TestApplication();
}
