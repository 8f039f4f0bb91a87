// The camera jobs against the stand-in: PTZ and overhead cameras registered, edited and deleted on
// the EdgeBox and connected (J3, J4), reconnected when edited (J3), kept connected and powered on
// (J5), left as they were by an export (J22), a camera's pose device shown (J21), and a camera
// refusing its credentials.
using System.IO;
using System.Text.Json.Nodes;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using RoleSettingApp.ViewModels;
using Xunit;
using static RoleSettingApp.Tests.Support.StandInHarness;
using CameraState = RoleSettingApp.Models.States.CameraState;

namespace RoleSettingApp.Tests;

public class EdgeBoxCameraTests : IDisposable
{
    // The first two cameras share an address, for a port edit; the third has its own.
    private readonly StandInHarness _h = new(cameras: 3, addresses: ["127.0.0.1", "127.0.0.1", "127.0.0.2"]);

    /// <summary>
    /// Connecting here means each test body begins with the harness already connected.
    /// </summary>
    public EdgeBoxCameraTests() => _h.Connect();

    public void Dispose() => _h.Dispose();

    /// <summary>
    /// Reads the cameraId of each entry under "cameras" in reply order. The tests compare with
    /// SequenceEqual, so order matters: a reply listing 2 before 1 does not match [1, 2]. A reply
    /// with no cameras array throws here rather than giving an empty result.
    /// </summary>
    private static int[] Ids(JsonNode cameras) => cameras["cameras"]!.AsArray().Select(c => (int)c!["cameraId"]!).ToArray();

    /// <summary>
    /// Returns the entry whose cameraId equals id, or null when none has it. SingleOrDefault throws
    /// if the id appears twice, so a duplicated camera fails the test instead of one copy being
    /// picked.
    /// </summary>
    private static JsonNode? Camera(JsonNode cameras, int id) => cameras["cameras"]!.AsArray().SingleOrDefault(c => (int)c!["cameraId"]! == id);

    [Fact]
    public void J3_PtzCameras_RegisteredConnectedEditedAndDeleted()
    {
        // Cameras 0 and 2 are at different addresses, so the two registered cameras differ by
        // address, not only by port.
        var (a, b) = (_h.Server.Cameras[0], _h.Server.Cameras[2]);
        _h.AddCamera(1, a);
        // A second camera with the same credentials connects as well.
        _h.AddCamera(2, b);
        // When camera 2 is missing, Camera returns null and the null-conditional chain yields
        // null. That never equals b.Port, so the check holds only once camera 2 is present with
        // its port.
        _h.ExpectEdgeBox("device/cameras", j => Ids(j).SequenceEqual([1, 2]) && (int?)Camera(j, 2)?["cameraConnectionInformation"]?["port"] == b.Port,
            "the EdgeBox holds both cameras");
        _h.ExpectEdgeBox("mco/cameras", j => Ids(j).SequenceEqual([1, 2]), "the EdgeBox adds an auto-controlled camera for each");
        // The device camera settings opened now show both in their slots.
        var dialog = _h.Ui.Invoke(() => new DeviceCameraSettingsViewModel(_h.Store, _h.Dialogs));
        // The expected list has six entries: the two registered addresses in the first two slots
        // and an empty string for each unused slot.
        Assert.Equal([a.Address, b.Address, "", "", "", ""], dialog.CameraList.Select(c => c.CameraIPv4Address));

        // The position is set on the result of DeepCopy, not on the camera object held in the
        // state.
        var edited = _h.State.DeviceState.Cameras.Single(c => c.Id == 1).DeepCopy();
        edited.Position = new Position { X = 100, Y = 200, Z = 300 };
        // Both cameras are passed, with only the edited one in the second list, so camera 2 is
        // saved unchanged.
        _h.SaveCameras([edited, _h.State.DeviceState.Cameras.Single(c => c.Id == 2)], [edited]);
        _h.ExpectEdgeBox("device/cameras", j => (int?)Camera(j, 1)?["position"]?["x"] == 100, "the EdgeBox holds the edit");

        // Only camera 1 is passed, and id 2 is named for removal.
        _h.SaveCameras([.. _h.State.DeviceState.Cameras.Where(c => c.Id == 1)], remove: [2]);
        _h.ExpectEdgeBox("device/cameras", j => Ids(j).SequenceEqual([1]), "the EdgeBox has forgotten camera 2");
        _h.ExpectEdgeBox("mco/cameras", j => Ids(j).SequenceEqual([1]), "and its auto-controlled camera");
        _h.Expect(s => s.DeviceState.Cameras is [{ Position.X: 100 } camera] && IsConnected(camera, a), "camera 1 stays connected as edited");
        // Camera 2 must be gone in two places: from the video list, matched by MAC address, and
        // from the protocol factory.
        _h.Expect(s => s.VideoState.ImageList.All(v => v.MacAddress != b.MacAddress) && !CameraProtocolFactory.Instance.ExistsCameraProtocol(b.MacAddress),
            "camera 2's connection is closed");
    }

    [Fact]
    public void J3_PortOfAConnectedCameraEdited_ItReconnectsOnTheNewPort()
    {
        // Cameras 0 and 1 share an address and differ only by port, so changing PortNo alone moves
        // the camera from a to b.
        var (a, b) = (_h.Server.Cameras[0], _h.Server.Cameras[1]);
        _h.AddCamera(1, a);

        var edited = _h.State.DeviceState.Cameras.Single().DeepCopy();
        // Only the port is edited; the address and credentials stay as they were.
        edited.CameraConnectionInformation!.PortNo = b.Port;
        _h.SaveCameras([edited], [edited]);

        // The camera at the new port (b here) now holds the program's session, the old port none.
        _h.Expect(s => s.DeviceState.Cameras is [{ State: CameraState.Standby, CameraConnectionInformation.PortNo: var port }] && port == b.Port
            && b.SessionIds.Count == 1 && a.SessionIds.Count == 0, "the camera is connected again on its new port");
    }

    [Fact]
    public void J4_OverheadCamera_RegisteredConnectedEditedAndDeleted()
    {
        var a = _h.Server.Cameras[0];
        var camera = _h.Camera(1, a);
        camera.Position = new Position { X = 0, Y = -300, Z = 400 };
        // An overhead save is three actions in this order: the save click, the after-save action,
        // and the request naming the cameras to modify and to remove.
        _h.Dispatch(
            new OverheadCameraSettingSaveButtonClickedAction { Value = [camera] },
            new AfterOverheadCameraSettingSaveButtonClickedAction(),
            new UpdateOverheadCamerasRequestedAction { ModifyList = [camera], RemoveList = [] });
        // SingleOrDefault yields null while no overhead camera exists, and that null is what
        // IsConnected receives.
        _h.Expect(s => IsConnected(s.DeviceState.OverheadCameras.SingleOrDefault(), a), "the overhead camera is connected");
        _h.ExpectEdgeBox("mco/overhead-cameras", j => (int?)Camera(j, 1)?["position"]?["y"] == -300, "the EdgeBox holds it");
        // The overhead camera settings opened now show it in its slot.
        var dialog = _h.Ui.Invoke(() => new OverheadCameraSettingsViewModel(_h.Store, _h.Dialogs));
        // The overhead dialog has two slots: the camera's address, then an empty one.
        Assert.Equal([a.Address, ""], dialog.CameraList.Select(c => c.CameraIPv4Address));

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
        // The reply must hold an empty cameras array. If the array were missing, Ids would throw
        // instead.
        _h.ExpectEdgeBox("mco/overhead-cameras", j => Ids(j).Length == 0, "the EdgeBox has forgotten it");
        _h.Expect(s => s.DeviceState.OverheadCameras.Count == 0, "so has the program");
    }

    [Fact]
    public void J22_ExportWithoutPositions_LeavesTheProgramsCamerasAsTheyWere()
    {
        var a = _h.Server.Cameras[0];
        var camera = _h.Camera(1, a);
        camera.Position = new Position { X = 100, Y = 200, Z = 300 };
        // The camera gets a position of x 100 before saving, so the export can be checked for
        // leaving that position out.
        _h.SaveCameras([camera], [camera]);
        _h.Expect(s => s.DeviceState.Cameras is [{ CameraConnectionInformation.ConnectionState: CameraConnectionState.Connected } c] && IsConnected(c, a),
            "camera 1 is connected");

        // A new GUID in the file name keeps this export from colliding with any file already under
        // TestSettingsFolder.Root.
        var exportPath = Path.Combine(TestSettingsFolder.Root, "export-" + Guid.NewGuid() + ".json");
        _h.Dispatch(new ExportButtonClickedAction { FilePath = exportPath, DoesSaveDeviceSetting = true });

        // The exported file must hold exactly one camera, and its Position must be null.
        Assert.Null(Assert.Single(FileIO.Instance.LoadImportFileFromJson(exportPath).DeviceSetting.Cameras).Position);
        // The program's own camera must still have x 100 and be connected, checked at once after
        // the export.
        Assert.True(_h.State.DeviceState.Cameras is [{ Position.X: 100, CameraConnectionInformation.ConnectionState: CameraConnectionState.Connected }],
            "the program's camera keeps its position and connection");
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
    public void J5_PowerOn_BringsAStandbyCameraToIdle_AndCompletesOnceItsVideoRuns()
    {
        var a = _h.Server.Cameras[0];
        _h.AddCamera(1, a);
        // The tile shows its power-on button once the program's own stream reports the camera in standby.
        _h.Expect(s => s.VideoState.ImageList is [{ State: FetchState.Standby }], "the video shows the camera in standby");

        // The monitoring tile's power-on button.
        _h.Dispatch(new ExecutePowerOnClickedAction { MacAddresses = [_h.State.DeviceState.Cameras.Single().MacAddressFromDevice!] });
        // The test looks for the Executing state before it looks for the completed one.
        _h.Expect(s => s.DeviceState.Cameras is [{ RunningState: FunctionRunningState.Executing }], "the power-on runs");
        // Completion needs three things together: the camera Connectable, its running state
        // Completed, and a non-null video image.
        _h.Expect(s => s.DeviceState.Cameras is [{ State: CameraState.Connectable, RunningState: FunctionRunningState.Completed }]
            && s.VideoState.ImageList is [{ Image: not null }], "the camera is idle, its video runs and the power-on has completed");
        Assert.Equal(EdgeBoxStandIn.CameraState.Idle, a.StandbyStatus);
    }

    [Fact]
    public void J21_PoseDeviceOfACamera_IsShownByThePoseDialog()
    {
        var a = _h.Server.Cameras[0];
        a.PoseDevice = new EdgeBoxStandIn.PoseDevice("127.0.0.2", 1250, -300);
        _h.AddCamera(1, a);
        // The row's pose-device button shows once the EdgeBox reports the camera's sub-device connected.
        _h.Expect(s => s.DeviceState.Cameras is [{ SubDeviceConnectionInformation.ConnectionState: CameraConnectionState.Connected }], "the pose device is connected");

        // The dialog marks itself open; the pose loop then brings what it shows.
        _h.Dispatch(new UpdateIsPoseDeviceInfoDialogOpenedAction { IsOpened = true });
        _h.Expect(s => s.DeviceState.Poses is [{ Id: 1, ConnectionStatus: PoseDeviceConnectionStatus.Connected, Address.V4: "127.0.0.2", Pan: 1250, Tilt: -300 }],
            "the pose device's address and pan/tilt are read");
    }

    [Fact]
    public void CameraRefusingItsCredentials_StaysUnconnected_UntilReconnectedWithTheRightOnes()
    {
        var a = _h.Server.Cameras[0];
        var camera = _h.Camera(1, a);
        // A wrong password makes the first connection attempt fail.
        camera.CameraConnectionInformation!.Password = "wrong";
        _h.SaveCameras([camera], [camera]);
        // The monitoring tile's connect button: its attempt ends with the running state Completed.
        _h.Dispatch(new ReConnectButtonClickedAction { Id = 1, IsOverheadCamera = false });
        _h.Expect(s => s.DeviceState.Cameras is [{ RunningState: FunctionRunningState.Completed }], "the connection attempt has ended");
        Assert.Equal(CameraState.Unconnectable, _h.State.DeviceState.Cameras.Single().State);
        Assert.Empty(a.SessionIds);

        var corrected = _h.State.DeviceState.Cameras.Single().DeepCopy();
        // Password is the harness's static value, brought in by the using static directive.
        corrected.CameraConnectionInformation!.Password = Password;
        _h.SaveCameras([corrected], [corrected]);
        // After the corrected save, the test clicks reconnect again before expecting the
        // connection.
        _h.Dispatch(new ReConnectButtonClickedAction { Id = 1, IsOverheadCamera = false });
        _h.Expect(s => s.DeviceState.Cameras is [var camera] && IsConnected(camera, a), "the camera is connected with the right password");
    }
}
