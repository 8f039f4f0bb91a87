// Points the program's settings folder (LocalApplicationData) at a temporary folder for the whole
// test run, before anything reads it.
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The tests share the settings folder and the protocol factories, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoleSettingApp.Tests.Support;

public static class TestSettingsFolder
{
    public static string Root { get; } = Path.Combine(Path.GetTempPath(), "RoleSettingApp.Tests." + Environment.ProcessId);

    /// <summary>
    /// The folder FileIO reads and writes.
    /// </summary>
    public static string SettingsDirectory => Path.Combine(Root, "ExampleVendor", "MultiCameraOrchestrationControlPanel");

    [ModuleInitializer]
    public static void Initialize()
    {
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
        Environment.SetEnvironmentVariable("LOCALAPPDATA", Root);
    }
}
