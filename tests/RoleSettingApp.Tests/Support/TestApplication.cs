// The running application of the tests: a Prism application whose container gives what the
// program's camera protocols resolve from it, the alive probe, registered as App registers it. Its
// startup (which shows the shell) doesn't run here, so the container is given directly. It is
// internal, so that test discovery, which lists the public types before the stand-ins load, passes
// it by.
using System.Reflection;
using Prism.DryIoc;
using Prism.Ioc;
using RoleSettingApp.Models.Middlewares;

namespace RoleSettingApp.Tests.Support;

internal sealed class TestApplication : PrismApplication, IContainerProvider
{
    public TestApplication()
    {
        typeof(PrismApplication).GetProperty(nameof(Container))!.SetValue(this, this);
    }

    public object Resolve(Type type) => Resolve(type, string.Empty);

    public object Resolve(Type type, string name) => type == typeof(IMonitorAlive) && name == "MonitorAliveInformation"
        ? new MonitorAliveInformation()
        : throw new InvalidOperationException(type + " is not registered");

    protected override System.Windows.Window CreateShell() => throw new NotSupportedException();

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }
}
