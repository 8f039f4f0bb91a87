// The jobs that go through the settings files: startup load, EdgeBox address save, export, import
// and close, through the store as the program builds it, with the settings folder in a temporary
// folder.
using System.IO;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using Xunit;

namespace RoleSettingApp.Tests;

public class FileJobTests : IDisposable
{
    private readonly UiContext _ui = new();
    private readonly RecordingDialogService _dialogs = new();
    private readonly IStore<State> _store;

    public FileJobTests()
    {
        if (Directory.Exists(TestSettingsFolder.SettingsDirectory))
        {
            Directory.Delete(TestSettingsFolder.SettingsDirectory, true);
        }
        _store = _ui.Invoke(() => StoreFactory.Create(
            null!, FileIO.Instance, _dialogs, ExecuteProcess.Instance,
            EdgeBoxProtocolFactory.Instance, CameraProtocolFactory.Instance, store => next => next));
    }

    public void Dispose() => _ui.Dispose();

    private static string SettingsFile(string name) => Path.Combine(TestSettingsFolder.SettingsDirectory, name);

    private static SystemConnection Connection(string address, int port) => new() { Address = new IpAddress { V4 = address }, PortNo = port };

    private void Dispatch(IAction action) => _ui.Dispatch(_store, action);

    private State State => _ui.Invoke(_store.GetState);

    private void SaveRoleSet(string name) => Dispatch(new RoleSetSettingSaveRequestedAction
    {
        RoleSetList = [new RoleSet { Id = 1, Name = name }],
        VirtualCameraList = [new VirtualCamera { Id = 1, CameraName = "VC1" }],
        RoleList = [new Role { Id = 1, Name = "Lead", Post = RolePost.Free }],
    });

    [Fact]
    public void J1_Startup_LoadsTheFourSettingsFiles()
    {
        FileIO.Instance.SaveSystemInformationToJson(new SystemInformation { ConnectionSetting = Connection("127.0.0.3", 50090) });
        FileIO.Instance.SaveDeviceSettingToJson(new DeviceSetting { Cameras = [new Camera { Id = 2 }] }, true);
        FileIO.Instance.SaveRoleSettingToJson(new RoleSetting { RoleSets = [new RoleSet { Id = 3, Name = "Show" }] });
        FileIO.Instance.SaveStageAndNoTrackAreaSettingToJson(new StageAndNoTrackAreaSetting { Stage = new Stage { Width = 777 } });

        Dispatch(new MainWindowLoadedAction());

        var state = State;
        Assert.Equal("127.0.0.3", state.ApplicationState.SystemConnection.Address?.V4);
        Assert.Equal(50090, state.ApplicationState.SystemConnection.PortNo);
        Assert.Equal(2, Assert.Single(state.DeviceState.Cameras).Id);
        Assert.Equal("Show", Assert.Single(state.McoState.RoleSets).Name);
        Assert.Equal(777, state.CalibrationSettingState.Stage.Width);
    }

    [Fact]
    public void J1_MissingOrBrokenFiles_StartWithDefaults()
    {
        Directory.CreateDirectory(TestSettingsFolder.SettingsDirectory);
        File.WriteAllText(SettingsFile("RoleInfo.json"), "{ not json");

        Dispatch(new MainWindowLoadedAction());

        var state = State;
        Assert.Null(state.ApplicationState.SystemConnection.Address);
        Assert.Equal(50080, state.ApplicationState.SystemConnection.PortNo);
        Assert.Empty(state.McoState.RoleSets);
        Assert.Empty(_dialogs.Shown);
    }

    [Fact]
    public void J2_EdgeBoxAddressApply_WritesSystemInfo()
    {
        Dispatch(new SystemConnectionSettingsApplyBuutonClickedAction { Value = Connection("127.0.0.1", 50123) });
        Dispatch(new AfterSystemConnectionSettingsApplyBuutonClickedAction());

        Assert.Equal(50123, State.ApplicationState.SystemConnection.PortNo);
        var saved = FileIO.Instance.LoadSystemInformationFromJson();
        Assert.Equal("127.0.0.1", saved.ConnectionSetting?.Address?.V4);
        Assert.Equal(50123, saved.ConnectionSetting?.PortNo);
    }

    [Fact]
    public void J22_J23_ExportChosenSectionsThenImportThem()
    {
        var exportPath = Path.Combine(TestSettingsFolder.Root, "export-" + Guid.NewGuid() + ".json");
        Dispatch(new SystemConnectionSettingsApplyBuutonClickedAction { Value = Connection("127.0.0.9", 50080) });
        SaveRoleSet("Exported");

        Dispatch(new ExportButtonClickedAction { FilePath = exportPath, DoesSaveRoleSetting = true });

        var exported = FileIO.Instance.LoadImportFileFromJson(exportPath);
        Assert.True(exported.ExistRoleSetting);
        Assert.False(exported.ExistSystemInformation);
        Assert.Equal("Exported", Assert.Single(exported.RoleSetting.RoleSets).Name);

        SaveRoleSet("Changed since");
        Dispatch(new ImportFileSelectedAction { SelectedFilePath = exportPath });
        Assert.Equal(ImportStatus.Loaded, State.ApplicationState.ImportConfig.Status);
        Dispatch(new ImportConfigReadyAction { DoesImportRoleSetting = true });

        Assert.Equal("Exported", Assert.Single(State.McoState.RoleSets).Name);
        Assert.Equal("Exported", Assert.Single(FileIO.Instance.LoadRoleSettingFromJson().RoleSets).Name);
        Assert.Equal("127.0.0.9", State.ApplicationState.SystemConnection.Address?.V4);
    }

    [Fact]
    public void J23_ImportOfUnreadableOrEmptyFile_ShowsMessageAndKeepsState()
    {
        var broken = Path.Combine(TestSettingsFolder.Root, "broken-" + Guid.NewGuid() + ".json");
        File.WriteAllText(broken, "[1, 2");
        var empty = Path.Combine(TestSettingsFolder.Root, "empty-" + Guid.NewGuid() + ".json");
        File.WriteAllText(empty, "{}");
        SaveRoleSet("Kept");

        Dispatch(new ImportFileSelectedAction { SelectedFilePath = broken });
        Dispatch(new ImportFileSelectedAction { SelectedFilePath = empty });

        Assert.Equal(2, _dialogs.Shown.Count(d => d.Name == "MessageDialog"));
        Assert.NotEqual(ImportStatus.Loaded, State.ApplicationState.ImportConfig.Status);
        Assert.Equal("Kept", Assert.Single(State.McoState.RoleSets).Name);
    }

    [Fact]
    public void J28_Close_SavesTheSettingsFiles()
    {
        Dispatch(new SystemConnectionSettingsApplyBuutonClickedAction { Value = Connection("127.0.0.4", 50080) });
        SaveRoleSet("AtClose");

        Dispatch(new MainWindowClosingAction());

        Assert.Equal("127.0.0.4", FileIO.Instance.LoadSystemInformationFromJson().ConnectionSetting?.Address?.V4);
        Assert.Equal("AtClose", Assert.Single(FileIO.Instance.LoadRoleSettingFromJson().RoleSets).Name);
        Assert.True(File.Exists(SettingsFile("DeviceInfo.json")));
        Assert.True(File.Exists(SettingsFile("StageAndNoTrackAreaInfo.json")));
    }
}
