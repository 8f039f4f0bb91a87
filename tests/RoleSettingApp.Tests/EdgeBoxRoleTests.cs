// The role and live-control jobs against the stand-in: role sets saved (J7), started and stopped
// (J9, J10), tally lock and retarget policy (J11, J24), a camera's auto control (J13) and a live
// trim (J14).
using System.Text.Json.Nodes;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using RoleSettingApp.ViewModels;
using Xunit;

namespace RoleSettingApp.Tests;

public class EdgeBoxRoleTests : IDisposable
{
    private const string TwoRoleSets = """{"roleSets":[{"id":1,"name":"One"},{"id":2,"name":"Two"}]}""";
    private const string FollowerRole = """{"roles":[{"id":3,"name":"Speaker","post":"FOLLOWER","follower":{"followTarget":"SAME","zoom":"SIZE","targetSize":3,"composition":"MANUAL","headVerticalOffset":0,"trackingSensitivity":2,"headHorizontalOffset":0}}]}""";

    private readonly StandInHarness _h = new();

    public EdgeBoxRoleTests() => _h.Connect();

    public void Dispose() => _h.Dispose();

    /// <summary>Saves the role set settings as their Apply does: the lists, then what changed since editing began.</summary>
    private void SaveRoleSettings(List<RoleSet> roleSets, List<VirtualCamera> virtualCameras, List<Role> roles)
    {
        var start = _h.State.McoState;
        var (roleSetModify, roleSetRemove) = Utils.DiffItems(start.RoleSets, roleSets);
        var (virtualCameraModify, virtualCameraRemove) = Utils.DiffItems(start.VirtualCameras, virtualCameras);
        var (roleModify, roleRemove) = Utils.DiffItems(start.Roles, roles);
        _h.Dispatch(
            new RoleSetSettingSaveRequestedAction { RoleSetList = roleSets, VirtualCameraList = virtualCameras, RoleList = roles },
            new UpdateRoleSetsRequestedAction { ModifyList = roleSetModify, RemoveList = roleSetRemove },
            new UpdateVirtualCamerasRequestedAction { ModifyList = virtualCameraModify, RemoveList = virtualCameraRemove },
            new UpdateRolesRequestedAction { ModifyList = roleModify, RemoveList = roleRemove });
    }

    private static bool SameAs<T>(List<T> read, List<T> saved) where T : IValueComparable, new() =>
        Utils.DiffItems(read, saved) is ({ Count: 0 }, { Count: 0 });

    [Fact]
    public void J7_RoleSetWithVirtualCamerasRolesAndDetails_IsSavedToTheEdgeBoxAndReadBackUnchanged()
    {
        var follower = Follower.GetDefaultValue();
        follower.HeadHorizontalOffset = 5;
        follower.TargetSize = 4;
        List<RoleSet> roleSets = [new RoleSet
        {
            Id = 1, Name = "Concert",
            RoleDiagram = [new RoleGroup { Leader = 1, Follower = [2] }],
            RelationshipsDiagram = [new Relationship { VirtualCameraId = 1, RoleId = 1 }, new Relationship { VirtualCameraId = 2, RoleId = 2 }],
        }];
        List<VirtualCamera> virtualCameras = [new VirtualCamera { Id = 1, CameraName = "Wide" }, new VirtualCamera { Id = 2, CameraName = "Close" }];
        List<Role> roles =
        [
            new Role { Id = 1, Name = "Stage", Post = RolePost.Fix, Fix = new PtzPosition { Pan = 100, Tilt = -50, Zoom = 3000 } },
            new Role { Id = 2, Name = "Singer", Post = RolePost.Follower, Follower = follower },
        ];

        SaveRoleSettings(roleSets, virtualCameras, roles);
        var savedRoles = _h.State.McoState.Roles;

        _h.ExpectEdgeBox("mco/roles", j => j["roles"]!.AsArray().Count == 2, "the EdgeBox holds the roles");
        var edgeBox = _h.EdgeBox("mco/role-sets")["roleSets"]![0]!;
        Assert.Equal("Concert", (string)edgeBox["name"]!);
        Assert.Equal("""[{"leader":1,"follower":[2]}]""", edgeBox["roleDiagram"]!.ToJsonString());
        Assert.Equal(["Wide", "Close"], _h.EdgeBox("mco/virtual-cameras")["virtualCameras"]!.AsArray().Select(v => (string)v!["name"]!));
        var singer = _h.EdgeBox("mco/roles")["roles"]![1]!;
        Assert.Equal(("FOLLOWER", 5, 4), ((string)singer["post"]!, (int)singer["follower"]!["headHorizontalOffset"]!, (int)singer["follower"]!["targetSize"]!));
        // What the settings loop reads back is what was saved, or every connect would ask to apply.
        _h.Expect(s => s.McoState.Roles != savedRoles
            && SameAs(s.McoState.RoleSets, roleSets) && SameAs(s.McoState.VirtualCameras, virtualCameras) && SameAs(s.McoState.Roles, roles),
            "the program reads back what it saved");

        SaveRoleSettings(roleSets, virtualCameras, [roles[0]]);
        _h.ExpectEdgeBox("mco/roles", j => j["roles"]!.AsArray().Select(r => (int)r!["id"]!).SequenceEqual([1]), "the EdgeBox has deleted role 2");
    }

    [Fact]
    public void J9_J10_RoleSetStartedFromBothScreens_ThenStopped()
    {
        _h.Post("mco/role-sets", TwoRoleSets);
        _h.Expect(s => s.McoState.RoleSets.Count == 2, "the program holds the role sets");

        _h.Dispatch(new McoStartRequestedAction { ActiveRoleSet = new ActiveRoleSet { Id = 1 } });
        _h.Expect(s => s.McoState is { Status: MachineStatus.Running, ActiveRoleSet.Id: 1, StartResult.IsSuccess: true }, "role set 1 runs");
        _h.Dispatch(new MonitoringRoleSetChangedAction { Value = 2 });
        _h.Expect(s => s.McoState is { Status: MachineStatus.Running, ActiveRoleSet.Id: 2 } && s.RoleSettingState.RoleSetId == 2, "role set 2 runs");
        Assert.Equal(("RUNNING", 2), (_h.Server.EdgeBox.Status, _h.Server.EdgeBox.ActiveRoleSetId));

        _h.Dispatch(new McoStopRequestedAction());
        _h.Expect(s => s.McoState is { Status: MachineStatus.Idle, StopResult.IsSuccess: true }, "tracking stops");
        Assert.Equal("IDLE", _h.Server.EdgeBox.Status);
    }

    [Fact]
    public void J11_J24_TallyLockItsModeAndTheRetargetPolicy_AreSentAndReadBack()
    {
        _h.Dispatch(
            new UpdateMcoSettingsTallyLockRequestedAction { TallyLock = OnOff.On },
            new UpdateSystemTallyLockModeRequestedAction { TallyLockMode = TallyLockMode.Ptz },
            new UpdateMcoSettingsRetargetPolicyRequestedAction { ModifyPolicy = new RetargetPolicy { SubjectOrderChange = true, StageEntry = false } });

        _h.ExpectEdgeBox("mco/settings", j => j.ToJsonString() == """{"tallyLock":"ON","tallyLockMode":"PTZ","retargetPolicy":{"subjectOrderChange":true,"stageEntry":false}}""",
            "the EdgeBox holds the settings");
        _h.Expect(s => s.McoState.Settings is { TallyLock: OnOff.On, TallyLockMode: TallyLockMode.Ptz, RetargetPolicy: { SubjectOrderChange: true, StageEntry: false } },
            "the program reads them back");
    }

    [Fact]
    public void J13_AutoControlOfOneCamera_IsTurnedOff()
    {
        _h.Post("device/cameras", """{"cameras":[{"cameraId":1,"deviceType":{"type":"REMOTE_CAMERA"}},{"cameraId":2,"deviceType":{"type":"REMOTE_CAMERA"}}]}""");
        _h.ExpectEdgeBox("mco/cameras", j => j["cameras"]!.AsArray().Count == 2, "the program gives each camera auto control");

        _h.Dispatch(new UpdateMcoCameraRequestedAction { Id = 2, Camera = new McoCamera { Id = 2, AutoControl = OnOff.Off } });

        _h.ExpectEdgeBox("mco/cameras", j => j.ToJsonString() == """{"cameras":[{"cameraId":1,"autoControl":"ON"},{"cameraId":2,"autoControl":"OFF"}]}""", "camera 2 is off");
        _h.Expect(s => s.McoState.Cameras.Select(c => c.AutoControl).SequenceEqual([OnOff.On, OnOff.Off]), "the program reads it back");
    }

    [Fact]
    public void J14_LiveTrim_IsSentOnlyFromTheMonitoringScreen_AStepOfFiveAPress()
    {
        _h.Post("mco/roles", FollowerRole);
        _h.Post("mco/role-sets", """{"roleSets":[{"id":1,"name":"Talk","relationshipDiagram":[{"virtualCameraId":1,"roleId":3}]}]}""");
        _h.Ui.Invoke(() => new RoleSetSettingViewModel(_h.Store, _h.Dialogs));
        _h.Expect(s => s.RoleSettingState.RoleList is [_] && s.McoState.RoleSets is [_], "the program holds the role set");
        _h.Dispatch(new McoStartRequestedAction { ActiveRoleSet = new ActiveRoleSet { Id = 1 } });
        _h.Expect(s => s.McoState.Status == MachineStatus.Running, "the role set runs");
        var tile = _h.Ui.Invoke(() => new MonitoredCamera(_h.Store, null, null, null, 0, VideoStatus.Unset, "", _h.State.McoState.Roles[0], 1, false));

        // On the role settings screen the same change only edits the role.
        _h.Dispatch(new RoleDetailFollowHeadVerticalOffsetChangedActions { Id = 3, Value = HeadVerticalOffset.Offset_Plus10 });
        _h.Dispatch(
            new MenuTabSelectChangedAction { SelectedTab = MenuTab.MonitoringSetting },
            new RoleDetailFollowHeadHorizontalOffsetChangedActions { Id = 3, Value = -5 },
            new RoleDetailFollowTargetSizeChangedActions { Id = 3, Value = 6 });

        _h.ExpectEdgeBox("mco/roles", j => j["roles"]![0]!["follower"]!["targetSize"]!.GetValue<int>() == 6, "the EdgeBox takes the trim");
        var follower = _h.EdgeBox("mco/roles")["roles"]![0]!["follower"]!;
        Assert.Equal((-5, 0), ((int)follower["headHorizontalOffset"]!, (int)follower["headVerticalOffset"]!));
        _h.Expect(s => s.McoState.Roles is [{ Follower: { HeadHorizontalOffset: -5, TargetSize: 6 } }], "the program reads it back");

        // One press of the tile's Up button moves the offset one step, up or down as the frame moves.
        _h.Ui.Invoke(tile.OnUpButtonClicked.Execute);
        var up = tile.IsFrameMove ? 5 : -5;
        _h.ExpectEdgeBox("mco/roles", j => (int)j["roles"]![0]!["follower"]!["headVerticalOffset"]! == up, "the EdgeBox takes one step");
    }
}
