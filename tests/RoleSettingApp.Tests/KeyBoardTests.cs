// The keyboard shortcuts (J16) through the store as the program builds it, with the keyboard
// middleware the program passes. No global hook exists here, so the keys are raised on the hook the
// middleware holds, as the system would deliver them; their effect is read from the state and from
// the stand-in EdgeBox the program is pointed at.
using System.Reflection;
using System.Text.Json.Nodes;
using System.Windows.Forms;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using Xunit;

namespace RoleSettingApp.Tests;

public class KeyBoardTests : IDisposable
{
    /// <summary>
    /// Long enough for a start or stop that should not happen to reach the EdgeBox on loopback.
    /// </summary>
    private const int _quietMs = 1000;

    private readonly StandInHarness _h;
    private readonly TestWindowProcess _window = new();
    private readonly HashSet<Keys> _held = [];
    private readonly object _hook;

    public KeyBoardTests()
    {
        KeyBoardMiddleware.Instance.SetWindowProcess(_window);
        _hook = typeof(KeyBoardMiddleware).GetField("_globalHook", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(KeyBoardMiddleware.Instance)!;
        _h = new StandInHarness(keyBoard: KeyBoardMiddleware.Instance.GetKey);
        var roleSets = new JsonArray(Enumerable.Range(1, 20).Select(id => (JsonNode)new JsonObject { ["id"] = id }).ToArray());
        _h.Post("mco/role-sets", new JsonObject { ["roleSets"] = roleSets }.ToJsonString());

        _h.Dispatch(
            new SystemConnectionSettingsApplyBuutonClickedAction
            {
                Value = new SystemConnection { Address = new IpAddress { V4 = "127.0.0.1" }, PortNo = _h.Server.EdgeBoxPort },
            },
            new AfterSystemConnectionSettingsApplyBuutonClickedAction(),
            new MenuTabSelectChangedAction { SelectedTab = MenuTab.MonitoringSetting });
    }

    public void Dispose()
    {
        foreach (var key in _held.ToList())
        {
            Up(key);
        }
        _h.Dispose();
    }

    private State State => _h.State;

    private void Dispatch(IAction action) => _h.Dispatch(action);

    private string TallyLock => _h.EdgeBox("mco/settings")["tallyLock"]!.GetValue<string>();

    /// <summary>
    /// What the status loop posts each second.
    /// </summary>
    private void Status(MachineStatus status, int activeRoleSet = 0) =>
        Dispatch(new McoStatusFetchedAction { Status = status, ActiveRoleSet = activeRoleSet });

    /// <summary>
    /// Raises the hook's event through its backing delegate on the UI thread, where the system
    /// delivers it; returns whether a handler marked the key handled.
    /// </summary>
    private bool Raise(string eventName, Keys key)
    {
        var handler = (KeyEventHandler?)_hook.GetType().GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(_hook);
        var e = new KeyEventArgs(key);
        _h.Ui.Invoke(() => handler!(_hook, e));
        return e.Handled;
    }

    private bool Down(Keys key)
    {
        _held.Add(key);
        return Raise("KeyDown", key);
    }

    private void Up(Keys key)
    {
        _held.Remove(key);
        Raise("KeyUp", key);
    }

    /// <summary>
    /// Presses the keys in order and releases them in reverse; returns whether the last key-down
    /// was handled.
    /// </summary>
    private bool Press(params Keys[] keys)
    {
        var handled = false;
        foreach (var key in keys)
        {
            handled = Down(key);
        }
        foreach (var key in keys.Reverse())
        {
            Up(key);
        }
        return handled;
    }

    /// <summary>
    /// Whether the condition still holds throughout the quiet time.
    /// </summary>
    private static bool HoldsFor(Func<bool> condition) => !UiContext.WaitUntil(() => !condition(), _quietMs);

    private bool EdgeBoxRuns(int roleSetId) => _h.Server.EdgeBox.Status == "RUNNING" && _h.Server.EdgeBox.ActiveRoleSetId == roleSetId;

    private bool EdgeBoxIdle() => _h.Server.EdgeBox.Status == "IDLE";

    /// <summary>
    /// Starts the role set on the EdgeBox itself, as another operator would.
    /// </summary>
    private void RunOnEdgeBox(int roleSetId)
    {
        _h.Server.EdgeBox.Handle("POST", "/-wvedge-/mco/active-role-set", new JsonObject { ["id"] = roleSetId }.ToJsonString());
        _h.Server.EdgeBox.Handle("GET", "/-wvedge-/mco/start", string.Empty);
    }

    [Fact]
    public void J16_KeysOnTheMonitoringTab_PageStartTallyLockAndStop()
    {
        Status(MachineStatus.Idle);

        Assert.True(Press(Keys.Right));
        Assert.Equal(2, State.ApplicationState.CurrentMonitoringMenuPage);
        Assert.True(Press(Keys.D3));
        Assert.True(UiContext.WaitUntil(() => EdgeBoxRuns(13)));
        _h.Expect(s => s.McoState.StartResult.IsSuccess, "the start succeeds");

        Status(MachineStatus.Running, 13);
        Press(Keys.T);
        Assert.True(UiContext.WaitUntil(() => TallyLock == "ON"));
        Press(Keys.Q);
        Assert.True(UiContext.WaitUntil(EdgeBoxIdle));
        Press(Keys.Left);
        Assert.Equal(1, State.ApplicationState.CurrentMonitoringMenuPage);
    }

    [Fact]
    public void InactiveWindow_IgnoresSingleKeys_CtrlAltCombinationsStillAct()
    {
        Status(MachineStatus.Idle);
        _window.IsActive = false;

        Assert.False(Press(Keys.D4));
        Assert.False(Press(Keys.Right));
        Assert.Equal(1, State.ApplicationState.CurrentMonitoringMenuPage);
        Assert.True(HoldsFor(EdgeBoxIdle));

        Press(Keys.LControlKey, Keys.LMenu, Keys.D5);
        Assert.True(UiContext.WaitUntil(() => EdgeBoxRuns(5)));

        // The settings loop reports the tally lock on, so Ctrl+Alt+T turns it off.
        _h.Post("mco/settings", new JsonObject { ["tallyLock"] = "ON" }.ToJsonString());
        Dispatch(new SettingInformationFetchedAction
        {
            McoSettings = new McoSettings { TallyLock = OnOff.On },
            CalibrationSetting = new CalibrationSettingState(),
        });
        Press(Keys.LControlKey, Keys.LMenu, Keys.T);
        Assert.True(UiContext.WaitUntil(() => TallyLock == "OFF"));

        Status(MachineStatus.Running, 5);
        Press(Keys.LControlKey, Keys.LMenu, Keys.Q);
        Assert.True(UiContext.WaitUntil(EdgeBoxIdle));
    }

    [Fact]
    public void EdgeBoxBooting_IgnoresKeys()
    {
        Status(MachineStatus.Booting);

        Press(Keys.D2);
        Press(Keys.Right);
        Press(Keys.LControlKey, Keys.LMenu, Keys.D3);

        Assert.Equal(1, State.ApplicationState.CurrentMonitoringMenuPage);
        Assert.True(HoldsFor(EdgeBoxIdle));
    }

    [Fact]
    public void Q_StopsOnlyWhileRunning()
    {
        RunOnEdgeBox(1);
        Status(MachineStatus.Idle);

        Press(Keys.Q);
        Assert.True(HoldsFor(() => EdgeBoxRuns(1)));

        Status(MachineStatus.Running, 1);
        Press(Keys.Q);
        Assert.True(UiContext.WaitUntil(EdgeBoxIdle));
    }

    [Fact]
    public void CtrlAltWinDigit_StartsTheSetTenHigher()
    {
        Status(MachineStatus.Idle);

        Down(Keys.LControlKey);
        Down(Keys.LMenu);
        Down(Keys.LWin);
        Down(Keys.NumPad0);
        Assert.True(UiContext.WaitUntil(() => EdgeBoxRuns(20)));

        // Auto-repeat of the held digit does not start its page's set 10.
        Down(Keys.NumPad0);
        Assert.True(HoldsFor(() => EdgeBoxRuns(20)));
    }

    [Fact]
    public void HeldCombination_FiresOnceUntilTheDigitIsReleased()
    {
        Status(MachineStatus.Idle);
        Down(Keys.LControlKey);
        Down(Keys.LMenu);
        Down(Keys.D7);
        Assert.True(UiContext.WaitUntil(() => EdgeBoxRuns(7)));
        _h.Server.EdgeBox.Handle("GET", "/-wvedge-/mco/stop", string.Empty);

        // Auto-repeat of the held digit.
        Down(Keys.D7);
        Assert.True(HoldsFor(EdgeBoxIdle));

        Up(Keys.D7);
        Down(Keys.D7);
        Assert.True(UiContext.WaitUntil(() => EdgeBoxRuns(7)));

        // Ctrl+Alt+T held turns the tally lock on once, and its auto-repeat does not turn it off.
        Up(Keys.D7);
        Down(Keys.T);
        Assert.True(UiContext.WaitUntil(() => TallyLock == "ON"));
        Dispatch(new SettingInformationFetchedAction
        {
            McoSettings = new McoSettings { TallyLock = OnOff.On },
            CalibrationSetting = new CalibrationSettingState(),
        });
        Down(Keys.T);
        Assert.True(HoldsFor(() => TallyLock == "ON"));
    }

    /// <summary>
    /// Tells the middleware whether the program's window is the active one.
    /// </summary>
    private sealed class TestWindowProcess : IWindowProcess
    {
        public bool IsActive { get; set; } = true;

        public bool IsAppActive() => IsActive;
    }
}
