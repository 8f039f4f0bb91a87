// The camera jobs that need a camera out of standby, against the stand-in: a role's fixed position
// set on the camera from the PTZ dialog (J8), its live video (J12), and going to a recorded marker
// point (J20).
using System.Windows;
using System.Windows.Media.Imaging;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using Xunit;
using static RoleSettingApp.Tests.Support.StandInHarness;
using CameraStandIn = EdgeBoxStandIn.CameraState;

namespace RoleSettingApp.Tests;

public class EdgeBoxVideoTests : IDisposable
{
    private readonly StandInHarness _h = new(cameras: 1);
    private readonly CameraStandIn _camera;

    public EdgeBoxVideoTests()
    {
        _h.Connect();
        _camera = _h.Server.Cameras[0];
        _h.AddCamera(1, _camera);
        // Out of standby, the camera gets a session with video, whose frames are then shown.
        _camera.SetStandby(CameraStandIn.Idle);
        _h.Expect(s => IsConnected(s.DeviceState.Cameras.Single(), _camera) && s.VideoState.ImageList is [{ Image: not null }], "the camera's video runs");
        // Its row selected, as the camera lists of the PTZ and measurement dialogs do.
        _h.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = 1 });
    }

    public void Dispose() => _h.Dispose();

    /// <summary>Waits until the camera is at the position and the program has read it back from it.</summary>
    private void ExpectAt(int pan, int tilt, int zoom)
    {
        Eventually(() => (_camera.Pan, _camera.Tilt, _camera.Zoom) == (pan, tilt, zoom), $"the camera is at {pan}/{tilt}/{zoom}");
        _h.Expect(s => s.DeviceState.PtzInfos is [{ CameraId: 1 } p] && (p.Pan, p.Tilt, p.Zoom) == ($"{pan}", $"{tilt}", $"{zoom}"), "the position is read back");
    }

    /// <summary>Whether the frame is a whole JPEG, as the stand-in of the bitmap keeps it.</summary>
    private static bool IsJpeg(BitmapImage? image) =>
        image?.GetType().GetProperty("EncodedFrame")!.GetValue(image) is byte[] { Length: > 4 } frame && frame[..2] is [0xFF, 0xD8] && frame[^2..] is [0xFF, 0xD9];

    [Fact]
    public void J8_PtzDialog_MovesTheCamera_AndItsPositionIsSavedAsTheRolesFixedPosition()
    {
        _h.Post("mco/roles", """{"roles":[{"id":1,"name":"Lectern","post":"FIX","fix":{"pan":0,"tilt":0,"zoom":6000}}]}""");
        _h.Expect(s => s.McoState.Roles is [_], "the program holds the role");
        _h.Dispatch(new McoRolesChangedAction { RoleList = _h.State.McoState.Roles! });

        // The pan box left with 12.5 degrees, the tilt and zoom sliders let go at 1/100 degrees.
        _h.Dispatch(new PanSliderValueChangedAction { Ticks = 12.5 * 100 }, new TiltSliderValueChangedAction { Ticks = 300 }, new ZoomSliderValueChangedAction { Ticks = 3200 });
        ExpectAt(1250, 300, 3200);

        // A click on the image shown at half size, three quarters across and a quarter down: the
        // camera turns a quarter of its 32 x 18 degree view right and up.
        var ptz = _h.State.DeviceState.PtzInfos.Single();
        _h.Dispatch(new CameraImageClickedAction
        {
            Position = new Point(240, 45), ImageSize = new Size(640, 360), ImageAreaSize = new Size(320, 180),
            MacAddress = _camera.MacAddress, PanBase = ptz.Pan!, TiltBase = ptz.Tilt!, ZoomBase = ptz.Zoom!,
        });
        ExpectAt(2050, 750, 3200);

        // OK: the dialog gives the position read back, in degrees; the role detail stores it and the role set is saved.
        ptz = _h.State.DeviceState.PtzInfos.Single();
        string Degrees(string? value) => (decimal.Parse(value!) / 100).ToString();
        _h.Dispatch(new PtzSettingUpdatedActions { Id = 1, PanValue = Degrees(ptz.Pan), TiltValue = Degrees(ptz.Tilt), ZoomValue = Degrees(ptz.Zoom) });
        var roles = _h.State.RoleSettingState.RoleList!;
        _h.Dispatch(new RoleSetSettingSaveRequestedAction { RoleSetList = _h.State.McoState.RoleSets!, VirtualCameraList = _h.State.McoState.VirtualCameras!, RoleList = roles },
            new UpdateRolesRequestedAction { ModifyList = roles, RemoveList = [] });

        _h.ExpectEdgeBox("mco/roles", j => j["roles"]![0]!["fix"]!.ToJsonString() == """{"pan":2050,"tilt":750,"zoom":3200}""", "the EdgeBox holds the camera's position");
    }

    [Fact]
    public void J8_PtzButtons_MoveTheCameraWhileHeld_AndStopItWhenLetGo()
    {
        // Each button moves at 90% of the camera's top speed: at most 9000 (pan, tilt) or 114 (zoom) a second.
        (Func<int> Axis, IAction Down, IAction Up, int Direction, int PerSecond)[] buttons =
        [
            (() => _camera.Pan, new PanButtonUpDownAction { Parameter = PanParameter.Right }, new PanButtonUpDownAction { Parameter = PanParameter.Stop }, 1, 9000),
            (() => _camera.Tilt, new TiltButtonUpDownAction { Parameter = TiltParameter.Up }, new TiltButtonUpDownAction { Parameter = TiltParameter.Stop }, 1, 9000),
            (() => _camera.Zoom, new ZoomButtonUpDownAction { Parameter = ZoomParameter.Tele }, new ZoomButtonUpDownAction { Parameter = ZoomParameter.Stop }, -1, 114),
        ];
        foreach (var (axis, down, up, direction, perSecond) in buttons)
        {
            var before = axis();
            _h.Dispatch(down);
            Eventually(() => (axis() - before) * direction > 0, "the camera moves while the button is held");
            _h.Dispatch(up);
            var stopped = 0;
            Eventually(() => { stopped = axis(); Thread.Sleep(200); return axis() == stopped; }, "the camera stops when it is let go");
            Assert.InRange((stopped - before) * direction, 1, perSecond);
        }

        ExpectAt(_camera.Pan, _camera.Tilt, _camera.Zoom);
    }

    [Fact]
    public void J12_IdleCamerasFrames_AreShown_StopInStandbyWithoutADisconnection_AndStartAgain()
    {
        _h.Expect(s => s.VideoState.ImageList is [var video] && video.MacAddress == _camera.MacAddress && IsJpeg(video.Image), "the camera's frames are shown");

        _camera.SetStandby(CameraStandIn.Standby);
        _h.Expect(s => s.VideoState.ImageList is [{ State: FetchState.Standby, Image: null }] && IsConnected(s.DeviceState.Cameras.Single(), _camera),
            "the video shows the camera in standby, still connected");

        // Back from standby, the feed starts again.
        _camera.SetStandby(CameraStandIn.Idle);
        _h.Expect(s => s.VideoState.ImageList is [var video] && IsJpeg(video.Image) && IsConnected(s.DeviceState.Cameras.Single(), _camera), "the frames are shown again");
    }

    [Fact]
    public void J20_GoToMarker_DrivesTheCameraToTheRecordedPoint()
    {
        _h.Dispatch(new PanSliderValueChangedAction { Ticks = 2000 }, new TiltSliderValueChangedAction { Ticks = -500 });
        ExpectAt(2000, -500, 6000);
        _h.Dispatch(new SetMarkerPointAction { CameraId = 1, IsOverheadCamera = false, MarkerId = 1 });
        _h.Expect(s => s.CalibrationSettingState.Calibration.Cameras is [{ Id: 1, Points: [{ Id: 1, Pan: 2000, Tilt: -500 }] }], "the marker point is recorded where the camera is");

        _h.Dispatch(new PanSliderValueChangedAction { Ticks = -4000 }, new TiltSliderValueChangedAction { Ticks = 1000 });
        ExpectAt(-4000, 1000, 6000);

        // The measurement dialog's go-to button of marker 1 sends its recorded point.
        var point = _h.State.CalibrationSettingState.Calibration.Cameras![0].Points![0];
        _h.Dispatch(new ReferMarkerPointAction { PanValue = point.Pan ?? 0, TiltValue = point.Tilt ?? 0 });
        ExpectAt(2000, -500, 6000);
    }
}
