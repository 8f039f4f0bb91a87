// The camera jobs against the stand-in: PTZ and overhead cameras registered, edited and deleted on
// the EdgeBox and connected (J3, J4), kept connected (J5), a role's fixed position read back from
// its camera (J8), and a camera refusing its credentials.
using System.Text.Json.Nodes;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using Xunit;
using static RoleSettingApp.Tests.Support.StandInHarness;
using CameraState = RoleSettingApp.Models.States.CameraState;

namespace RoleSettingApp.Tests;

public class EdgeBoxCameraTests : IDisposable
{
    private readonly StandInHarness _h = new(cameras: 2);

    public EdgeBoxCameraTests() => _h.Connect();

    public void Dispose() => _h.Dispose();

    private static int[] Ids(JsonNode cameras) => cameras["cameras"]!.AsArray().Select(c => (int)c!["cameraId"]!).ToArray();

    private static JsonNode? Camera(JsonNode cameras, int id) => cameras["cameras"]!.AsArray().SingleOrDefault(c => (int)c!["cameraId"]! == id);

    [Fact]
    public void J3_PtzCameras_RegisteredConnectedEditedAndDeleted()
    {
        var (a, b) = (_h.Server.Cameras[0], _h.Server.Cameras[1]);
        _h.AddCamera(1, a);
        // A second camera with the same credentials connects as well.
        _h.AddCamera(2, b);
        _h.ExpectEdgeBox("device/cameras", j => Ids(j).SequenceEqual([1, 2]) && (int?)Camera(j, 2)?["cameraConnectionInformation"]?["port"] == b.Port,
            "the EdgeBox holds both cameras");
        _h.ExpectEdgeBox("mco/cameras", j => Ids(j).SequenceEqual([1, 2]), "the EdgeBox adds an auto-controlled camera for each");

        var edited = _h.State.DeviceState.Cameras.Single(c => c.Id == 1).DeepCopy();
        edited.Position = new Position { X = 100, Y = 200, Z = 300 };
        _h.SaveCameras([edited, _h.State.DeviceState.Cameras.Single(c => c.Id == 2)], [edited]);
        _h.ExpectEdgeBox("device/cameras", j => (int?)Camera(j, 1)?["position"]?["x"] == 100, "the EdgeBox holds the edit");

        _h.SaveCameras([.. _h.State.DeviceState.Cameras.Where(c => c.Id == 1)], remove: [2]);
        _h.ExpectEdgeBox("device/cameras", j => Ids(j).SequenceEqual([1]), "the EdgeBox has forgotten camera 2");
        _h.ExpectEdgeBox("mco/cameras", j => Ids(j).SequenceEqual([1]), "and its auto-controlled camera");
        _h.Expect(s => s.DeviceState.Cameras is [{ Position.X: 100 } camera] && IsConnected(camera, a), "camera 1 stays connected as edited");
    }

    [Fact]
    public void J4_OverheadCamera_RegisteredConnectedEditedAndDeleted()
    {
        var a = _h.Server.Cameras[0];
        var camera = _h.Camera(1, a);
        camera.Position = new Position { X = 0, Y = -300, Z = 400 };
        _h.Dispatch(
            new OverheadCameraSettingSaveButtonClickedAction { Value = [camera] },
            new AfterOverheadCameraSettingSaveButtonClickedAction(),
            new UpdateOverheadCamerasRequestedAction { ModifyList = [camera], RemoveList = [] });
        _h.Expect(s => IsConnected(s.DeviceState.OverheadCameras.SingleOrDefault(), a), "the overhead camera is connected");
        _h.ExpectEdgeBox("mco/overhead-cameras", j => (int?)Camera(j, 1)?["position"]?["y"] == -300, "the EdgeBox holds it");

        var edited = _h.State.DeviceState.OverheadCameras.Single().DeepCopy();
        edited.Position = new Position { X = 50, Y = -300, Z = 400 };
        _h.Dispatch(
            new OverheadCameraSettingSaveButtonClickedAction { Value = [edited] },
            new AfterOverheadCameraSettingSaveButtonClickedAction(),
            new UpdateOverheadCamerasRequestedAction { ModifyList = [edited], RemoveList = [] });
        _h.ExpectEdgeBox("mco/overhead-cameras", j => (int?)Camera(j, 1)?["position"]?["x"] == 50, "the EdgeBox holds the edit");

        _h.Dispatch(
            new OverheadCameraSettingSaveButtonClickedAction { Value = [] },
            new AfterOverheadCameraSettingSaveButtonClickedAction(),
            new UpdateOverheadCamerasRequestedAction { ModifyList = [], RemoveList = [1] });
        _h.ExpectEdgeBox("mco/overhead-cameras", j => Ids(j).Length == 0, "the EdgeBox has forgotten it");
        _h.Expect(s => s.DeviceState.OverheadCameras.Count == 0, "so has the program");
    }

    [Fact]
    public void J5_CameraThatStopsAnswering_IsSeenDisconnected_AndReconnectsWhenItAnswers()
    {
        var a = _h.Server.Cameras[0];
        _h.AddCamera(1, a);

        a.StopAnswering();
        _h.Expect(s => s.DeviceState.Cameras is [{ State: CameraState.Unconnectable, MacAddressFromDevice: null or "" }], "the camera is seen as disconnected");

        a.ResumeAnswering();
        _h.Expect(s => s.DeviceState.Cameras is [var camera] && IsConnected(camera, a), "the camera is connected again");
    }

    [Fact]
    public void CameraRefusingItsCredentials_StaysUnconnected_UntilReconnectedWithTheRightOnes()
    {
        var a = _h.Server.Cameras[0];
        var camera = _h.Camera(1, a);
        camera.CameraConnectionInformation!.Password = "wrong";
        _h.SaveCameras([camera], [camera]);
        // The monitoring tile's connect button: its attempt ends with the running state Completed.
        _h.Dispatch(new ReConnectButtonClickedAction { Id = 1, IsOverheadCamera = false });
        _h.Expect(s => s.DeviceState.Cameras is [{ RunningState: FunctionRunningState.Completed }], "the connection attempt has ended");
        Assert.Equal(CameraState.Unconnectable, _h.State.DeviceState.Cameras.Single().State);
        Assert.Empty(a.SessionIds);

        var corrected = _h.State.DeviceState.Cameras.Single().DeepCopy();
        corrected.CameraConnectionInformation!.Password = Password;
        _h.SaveCameras([corrected], [corrected]);
        _h.Dispatch(new ReConnectButtonClickedAction { Id = 1, IsOverheadCamera = false });
        _h.Expect(s => s.DeviceState.Cameras is [var camera] && IsConnected(camera, a), "the camera is connected with the right password");
    }

    [Fact]
    public void J8_RolesFixedPosition_ReadBackFromTheCamera_IsSavedToTheEdgeBox()
    {
        // Moving the camera from the PTZ dialog needs it out of standby, and an idle camera's session
        // starts the video feed (WPF bitmaps), which can't run here: its position is only read back.
        _h.AddCamera(1, _h.Server.Cameras[0]);
        _h.Post("mco/roles", """{"roles":[{"id":1,"name":"Lectern","post":"FIX","fix":{"pan":1000,"tilt":-500,"zoom":3000}}]}""");
        _h.Expect(s => s.McoState.Roles.SingleOrDefault()?.Fix?.Pan == 1000, "the program holds the role");
        _h.Dispatch(new McoRolesChangedAction { RoleList = _h.State.McoState.Roles }, new CameraRowSelectedActions { SelectedCameraNo = 1 });
        _h.Expect(s => s.DeviceState.PtzInfos.SingleOrDefault(p => p.CameraId == 1) is { Pan: "0", Tilt: "0", Zoom: "6000" }, "the camera's position is read back");

        // The dialog's OK gives the position in degrees; the role detail stores it and the role set is saved.
        var ptz = _h.State.DeviceState.PtzInfos.Single(p => p.CameraId == 1);
        string Degrees(string? value) => (decimal.Parse(value!) / 100).ToString();
        _h.Dispatch(new PtzSettingUpdatedActions { Id = 1, PanValue = Degrees(ptz.Pan), TiltValue = Degrees(ptz.Tilt), ZoomValue = Degrees(ptz.Zoom) });
        var roles = _h.State.RoleSettingState.RoleList!;
        _h.Dispatch(new RoleSetSettingSaveRequestedAction { RoleSetList = _h.State.McoState.RoleSets, VirtualCameraList = _h.State.McoState.VirtualCameras, RoleList = roles },
            new UpdateRolesRequestedAction { ModifyList = roles, RemoveList = [] });

        _h.ExpectEdgeBox("mco/roles", j => j["roles"]![0]!["fix"]!.ToJsonString() == """{"pan":0,"tilt":0,"zoom":6000}""", "the EdgeBox holds the camera's position");
    }
}
