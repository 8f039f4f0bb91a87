// The monitoring and calibration jobs against the stand-in: analysis, detection overlay and pose
// data polled into the state (J12, J15, J21), stage and no-track areas registered (J17),
// prerequisites verified (J18), marker points recorded and a calibration run (J19, J20).
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using Xunit;

namespace RoleSettingApp.Tests;

public class EdgeBoxCalibrationTests : IDisposable
{
    private readonly StandInHarness _h = new(cameras: 1);

    public EdgeBoxCalibrationTests() => _h.Connect();

    public void Dispose() => _h.Dispose();

    [Fact]
    public void J12_J15_MonitoringScreen_PollsTheAnalysisAndTheDetectionOverlay()
    {
        _h.AddCamera(1, _h.Server.Cameras[0]);

        _h.Dispatch(
            new MenuTabSelectChangedAction { SelectedTab = MenuTab.MonitoringSetting },
            new UpdateIsDetectionVisualizationVisibleAction { IsVisible = true });

        // The EdgeBox reports the camera's view angle from its zoom, and no one on the stage.
        _h.Expect(s => s.AnalysisState is { FieldOfViews: [{ CameraId: 1, Angle.Horizontal: 6000 }], TargetObjects: [{ CameraId: 1, ObjectIds: [] }],
            DetectionObjects: [], VisualizationDetections: [{ CameraId: 1, Objects: [] }] }
            && s.ApplicationState.IsDetectionVisualizationVisible, "the analysis and the detection overlay are polled");
    }

    [Fact]
    public void J21_OpenPoseDeviceDialog_PollsThePoseDevice()
    {
        _h.Dispatch(new UpdateIsPoseDeviceInfoDialogOpenedAction { IsOpened = true });

        // The EdgeBox has no pose device: the program shows a disconnected one.
        _h.Expect(s => s.DeviceState.Poses is [{ Address: null, Pan: null }], "the pose device is polled");
    }

    [Fact]
    public void J17_StageAndNoTrackAreaEdits_AreRegisteredOnTheEdgeBox()
    {
        _h.Dispatch(
            new MenuTabSelectChangedAction { SelectedTab = MenuTab.Calibration },
            new StageWidthUpdateAction { Width = 800 },
            new StageHorizontalOffsetUpdateAction { HorizontalOffset = -400 },
            new NoTrackAreaShapeUpdateAction { Id = 2, Shape = Shape.Rectangle },
            new NoTrackAreaWidthUpdateAction { Id = 2, Width = 120 });
        _h.Expect(s => s.CalibrationSettingState.HasDifference, "the edits are seen to differ from the EdgeBox's settings");
        var calibration = _h.State.CalibrationSettingState;

        // The register button, which that difference enables.
        _h.Dispatch(
            new UpdateStageSettingsRequestedAction { Modify = calibration.ModStage },
            new UpdateNoTrackAreasRequestedAction { ModifyList = calibration.ModNoTrackAreas });

        _h.ExpectEdgeBox("mco/stage", j => j.ToJsonString() == """{"width":800,"height":400,"horizontalOffset":-400,"verticalOffset":-100}""", "the EdgeBox holds the stage");
        _h.ExpectEdgeBox("mco/no-track-areas", j => j["noTrackAreas"]![1]!.ToJsonString() == """{"id":2,"shape":"RECTANGLE","width":120,"height":150,"horizontalOffset":0,"verticalOffset":0}""",
            "the EdgeBox holds the no-track area");
        _h.Expect(s => s.CalibrationSettingState is { HasDifference: false, Stage.Width: 800, NoTrackAreas: [_, { Shape: Shape.Rectangle, Width: 120 }, _, _] },
            "the edits are registered");
    }

    [Fact]
    public void J18_VerifyPrerequisites_ShowsTheEdgeBoxsVerificationOfTheOverheadCameras()
    {
        _h.Post("mco/overhead-cameras", """
            {"cameras":[{"cameraId":1,"position":{"x":-250,"y":100,"z":300}},{"cameraId":2,"position":{"x":550,"y":100,"z":300}}]}
            """);

        _h.Dispatch(new VerificationFetchingAction());

        // 8 m apart, OK; seen from the stage centre more than 90 degrees apart, a warning.
        _h.Expect(s => s.McoState is { VerificationFetchState: VerificationFetchStatus.Fetched, Verification.VerificationItems:
            [{ Id: 1, Status: VerificationStatus.Ok, Result.Distance: 800 }, { Id: 2, Status: VerificationStatus.Warn }] }, "the verification is shown");
    }

    [Fact]
    public void J19_J20_MarkerPointsRecorded_ThenTheCalibrationRunSucceeds()
    {
        _h.AddCamera(1, _h.Server.Cameras[0]);

        // The marker buttons of the camera measurement dialog, with camera 1 selected.
        _h.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = 1 });
        for (var marker = 1; marker <= 4; marker++)
        {
            _h.Dispatch(new SetMarkerPointAction { CameraId = 1, IsOverheadCamera = false, MarkerId = marker });
        }
        _h.Expect(s => s.CalibrationSettingState.Calibration.Cameras is [{ Id: 1, Points.Count: 4 }], "the marker points are recorded");

        var calibration = _h.State.CalibrationSettingState.Calibration;
        _h.Dispatch(
            new UpdateIsMeasuringAction { IsMeasuring = true },
            new ExecuteCalibrationAction { Distance = calibration.BaselineDistance, FloorMarkerId = calibration.FloorMarkerId, FlipMode = FlipMode.Invert });

        _h.Expect(s => s.CalibrationSettingState.Calibration.CalibrationResult is { Status: CalibrationStatus.Success, LastCompletedTime: not null }, "the calibration run succeeds");
        Assert.Equal("INVERT", (string)_h.EdgeBox("mco/calibration")["flipMode"]!);

        // Saving the cameras writes the settings file without the result, and the program keeps it.
        _h.SaveCameras([.. _h.State.DeviceState.Cameras]);
        Assert.Equal(CalibrationStatus.Success, _h.State.CalibrationSettingState.Calibration.CalibrationResult?.Status);
    }
}
