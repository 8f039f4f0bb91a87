// The program's store, built as App builds it, run against the EdgeBox stand-in and its cameras on
// free loopback ports, on a thread standing in for the UI thread, with an empty settings folder.
using System.IO;
using System.Text.Json.Nodes;
using EdgeBoxStandIn;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using Xunit;
using CameraStandIn = EdgeBoxStandIn.CameraState;

namespace RoleSettingApp.Tests.Support;

public sealed class StandInHarness : IDisposable
{
    public const string User = "admin";
    public const string Password = "secret";
    private const int TimeoutMs = 10000;
    private static int _cameraCount;

    /// <param name="cameras">Camera stand-ins to start, in standby.</param>
    /// <param name="addresses">Their loopback addresses, 127.0.0.1 for those not given.</param>
    /// <param name="keyBoard">The keyboard middleware; by default one that passes every action on,
    /// since the program's installs a Windows hook.</param>
    public StandInHarness(int cameras = 0, Middleware<State>? keyBoard = null, string[]? addresses = null)
    {
        if (Directory.Exists(TestSettingsFolder.SettingsDirectory))
        {
            Directory.Delete(TestSettingsFolder.SettingsDirectory, true);
        }
        Server = new StandInServer(StandInServer.GetFreePort(), Enumerable.Range(0, cameras).Select(i => new CameraStandIn(
            StandInServer.GetFreePort(), User, Password, $"02:00:00:00:00:{Interlocked.Increment(ref _cameraCount):X2}", isStandby: true)
        {
            Address = addresses?.ElementAtOrDefault(i) ?? "127.0.0.1",
        }));
        Server.Start();
        Store = Ui.Invoke(() => StoreFactory.Create(null!, FileIO.Instance, Dialogs, ExecuteProcess.Instance,
            EdgeBoxProtocolFactory.Instance, CameraProtocolFactory.Instance, keyBoard ?? (store => next => next)));
    }

    public UiContext Ui { get; } = new();

    public RecordingDialogService Dialogs { get; } = new();

    public StandInServer Server { get; }

    public IStore<State> Store { get; }

    public State State => Ui.Invoke(Store.GetState);

    public void Dispatch(params IAction[] actions)
    {
        foreach (var action in actions)
        {
            Ui.Dispatch(Store, action);
        }
    }

    /// <summary>Waits until the state shows what is expected.</summary>
    public void Expect(Func<State, bool> condition, string what) => Assert.True(Ui.WaitFor(Store, condition, TimeoutMs), what);

    /// <summary>What the EdgeBox stand-in answers to GET of a path under /-wvedge-/.</summary>
    public JsonNode EdgeBox(string path) => JsonNode.Parse(Server.EdgeBox.Read(path))!;

    /// <summary>Waits until what the EdgeBox holds at the path is as expected.</summary>
    public void ExpectEdgeBox(string path, Func<JsonNode, bool> condition, string what) => Eventually(() => condition(EdgeBox(path)), what);

    /// <summary>Puts into the EdgeBox what another client posted before.</summary>
    public void Post(string path, string json) => Assert.Equal(200, Server.EdgeBox.Handle("POST", "/-wvedge-/" + path, json).Status);

    public static void Eventually(Func<bool> condition, string what) => Assert.True(UiContext.WaitUntil(condition, TimeoutMs), what);

    /// <summary>
    /// Starts the program and sets the EdgeBox address as the system connection settings do, then
    /// waits until the connect-time check has run: the licence loop that follows it has answered,
    /// and the settings loop started with it has brought the EdgeBox's cameras once, so that a save
    /// made next doesn't cross its first read.
    /// </summary>
    public void Connect(int? port = null)
    {
        var licence = State.McoState.LicenseStatus;
        Dispatch(
            new MainWindowLoadedAction(),
            new SystemConnectionSettingsApplyBuutonClickedAction
            {
                Value = new SystemConnection { Address = new IpAddress { V4 = "127.0.0.1" }, PortNo = port ?? Server.EdgeBoxPort },
            },
            new AfterSystemConnectionSettingsApplyBuutonClickedAction());
        Expect(s => s.McoState.LicenseStatus != licence, "the EdgeBox is connected and checked");
        var devices = State.DeviceState;
        Expect(s => s.DeviceState != devices, "the EdgeBox's settings are read");
    }

    /// <summary>
    /// A camera of the program's lists at the stand-in's address, with its credentials.
    /// </summary>
    public Camera Camera(int id, CameraStandIn standIn)
    {
        return new Camera
        {
            Id = id,
            DeviceType = new DeviceType { Type = ConnectionDeviceType.REMOTE_CAMERA },
            CameraConnectionInformation = new ConnectionInformation
            {
                Address = new IpAddress { V4 = standIn.Address },
                PortNo = standIn.Port,
                UserName = User,
                Password = Password,
            },
        };
    }

    /// <summary>
    /// Saves the PTZ camera list and sends the changes to the EdgeBox, as the device camera settings do.
    /// </summary>
    public void SaveCameras(List<Camera> cameras, List<Camera>? modify = null, List<int>? remove = null) => Dispatch(
        new DeviceCameraSettingSaveButtonClickedAction { Value = cameras, McoCameras = cameras.Select(c => new McoCamera { Id = c.Id }).ToList() },
        new AfterDeviceCameraSettingSaveButtonClickedAction(),
        new UpdateDeviceCameraRequestedAction { ModifyList = modify ?? [], RemoveList = remove ?? [] });

    /// <summary>Whether the program holds the camera connected to the stand-in, idle or in standby as it is.</summary>
    public static bool IsConnected(Camera? camera, CameraStandIn standIn) => camera?.MacAddressFromDevice == standIn.MacAddress
        && camera.State == (standIn.StandbyStatus == CameraStandIn.Idle ? Models.States.CameraState.Connectable : Models.States.CameraState.Standby);

    /// <summary>
    /// Registers a PTZ camera as J3 does and waits until it is connected and its session open: its
    /// position has been read from it.
    /// </summary>
    public Camera AddCamera(int id, CameraStandIn standIn)
    {
        var camera = Camera(id, standIn);
        SaveCameras([.. State.DeviceState.Cameras, camera], [camera]);
        Expect(s => IsConnected(s.DeviceState.Cameras.SingleOrDefault(c => c.Id == id), standIn) && s.DeviceState.PtzInfos.Any(p => p.CameraId == id && p.Pan != string.Empty),
            $"camera {id} is connected");
        return camera;
    }

    /// <summary>
    /// Closes as the window does, which stops the EdgeBox loops and the camera sessions and checks,
    /// then stops the stand-in.
    /// </summary>
    public void Dispose()
    {
        Dispatch(new MainWindowClosingAction());
        Server.Stop();
        Ui.Dispose();
    }
}
