// The EdgeBox connection jobs against the stand-in: the connect-time check (J2), an import applied
// to the EdgeBox (J23), and the EdgeBox going down or refusing a command.
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using EdgeBoxStandIn;
using Prism.Services.Dialogs;
using RoleSettingApp.Actions;
using RoleSettingApp.Models;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using Xunit;

namespace RoleSettingApp.Tests;

public class EdgeBoxConnectionTests : IDisposable
{
    private readonly StandInHarness _h = new();

    public void Dispose() => _h.Dispose();

    private static string[] Names(JsonNode roleSets) => roleSets["roleSets"]!.AsArray().Select(r => (string)r!["name"]!).ToArray();

    [Fact]
    public void J2_Connect_PollsStatusAndFindsNothingToCompare()
    {
        _h.Connect();

        var state = _h.State;
        Assert.Equal(MachineStatus.Idle, state.McoState.Status);
        Assert.Equal(_h.Server.EdgeBoxPort, state.ApplicationState.SystemConnection.PortNo);
        Assert.Equal(LicenseStatusType.NotRegistered, state.McoState.LicenseStatus.LicenseStatusType);
        // A fresh program and a fresh EdgeBox hold the same settings: no "apply or get" prompt.
        Assert.Empty(_h.Dialogs.Shown);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J2_ConnectWithDifferentSettings_AppliesLocalOrTakesTheEdgeBoxs(bool apply)
    {
        _h.Post("mco/role-sets", """{"roleSets":[{"id":2,"name":"Remote","roleDiagram":[],"relationshipDiagram":[]}]}""");
        // Saved while the EdgeBox was off, as the role set settings do then.
        _h.Dispatch(new RoleSetSettingSaveRequestedAction { RoleSetList = [new RoleSet { Id = 1, Name = "Local" }], VirtualCameraList = [], RoleList = [] });
        _h.Dialogs.Answer = apply ? ButtonResult.OK : ButtonResult.Cancel;

        _h.Connect();

        var prompt = Assert.Single(_h.Dialogs.Shown);
        Assert.Equal(MessageButtonType.ApplyGet, prompt.Parameters!.GetValue<MessageButtonType>("button-type"));
        var expected = apply ? "Local" : "Remote";
        _h.ExpectEdgeBox("mco/role-sets", r => Names(r).SequenceEqual([expected]), "the EdgeBox holds " + expected);
        _h.Expect(s => s.McoState.RoleSets.Select(r => r.Name).SequenceEqual([expected]), "the program holds " + expected);
    }

    [Fact]
    public void EdgeBoxDown_IsSeenAsOff_CommandsFail_AndItIsFoundAgainWhenBack()
    {
        _h.Connect();

        _h.Server.Stop();
        _h.Expect(s => s.McoState.Status == MachineStatus.Off, "the EdgeBox is seen as off");
        _h.Dispatch(new McoStopRequestedAction());
        _h.Expect(s => !s.McoState.StopResult.IsSuccess && s.McoState.StopResult.StatusCode == HttpStatusCode.NotFound, "the stop fails");

        using var back = new StandInServer(_h.Server.EdgeBoxPort, []);
        back.Start();
        _h.Expect(s => s.McoState.Status == MachineStatus.Idle, "the EdgeBox is seen again");
    }

    [Fact]
    public void DeviceErrorCodes_AreReported_AndDeletesStopAtTheFirstRefusal()
    {
        _h.Connect();
        _h.Post("mco/role-sets", """{"roleSets":[{"id":1,"name":"A"},{"id":2,"name":"B"}]}""");

        _h.Dispatch(new McoStartRequestedAction { ActiveRoleSet = new ActiveRoleSet { Id = 9 } });
        _h.Expect(s => s.McoState.StartResult.StatusCode == HttpStatusCode.NotFound && !s.McoState.ActiveRoleResult.IsSuccess, "the start of an unknown role set is refused");
        Assert.Equal("IDLE", _h.Server.EdgeBox.Status);

        _h.Dispatch(new UpdateRoleSetsRequestedAction { ModifyList = [], RemoveList = [9, 1] });
        _h.Expect(s => s.McoState.RoleSetsResult.DeleteResults is [{ IsSuccess: false, StatusCode: HttpStatusCode.NotFound }, { IsSuccess: false, Response.Message: "Interrupted." }],
            "the first refused delete ends the deletes");
        Assert.Equal(["A", "B"], Names(_h.EdgeBox("mco/role-sets")));
    }

    [Fact]
    public void J23_ImportDifferingFromTheEdgeBox_IsAppliedToIt()
    {
        _h.Post("mco/role-sets", """{"roleSets":[{"id":2,"name":"Before"}]}""");
        var file = Path.Combine(TestSettingsFolder.Root, "import-" + Guid.NewGuid() + ".json");
        FileIO.Instance.ExportConfigToJson(file, new ImportExportConfig
        {
            ExistRoleSetting = true,
            RoleSetting = new RoleSetting { RoleSets = [new RoleSet { Id = 1, Name = "Imported" }], VirtualCameras = [], Roles = [] },
        });
        // At connect the program takes the EdgeBox's role set ("Get").
        _h.Dialogs.Answer = ButtonResult.Cancel;
        _h.Connect();

        // As the import dialog does: stop the polling, import once ready, start the status again when done.
        _h.Dispatch(new ImportFileSelectedAction { SelectedFilePath = file }, new ImportButtonClickedAction());
        _h.Expect(s => s.ApplicationState.ImportConfig.Status == ImportStatus.Ready, "the polling has stopped");
        _h.Dispatch(new ImportConfigReadyAction { DoesImportRoleSetting = true });
        _h.Expect(s => s.ApplicationState.ImportConfig.Status == ImportStatus.Done, "the import is done");
        _h.Dispatch(new StartStatusRequestedAction());

        Assert.Equal(["Imported"], Names(_h.EdgeBox("mco/role-sets")));
        _h.Expect(s => s.McoState is { Status: MachineStatus.Idle, RoleSets: [{ Name: "Imported" }] }, "the program polls the EdgeBox again");
    }
}
