/*
 * Per-camera state messages, each keyed by a MacAddress string: pan, tilt and zoom values and
 * limits, a fetch failure, and standby, tally lamp, session and crop updates. They are plain
 * property bags with no behaviour. Besides IAction, the position and limit actions implement
 * IUpdateInfoAction and the failure action implements IPollingFailedAction.
 */
using Redux;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using static RoleSettingApp.Models.States.Standby;

namespace RoleSettingApp.Actions
{
    // CameraDetectionProcessor, CameraStatePollingProcessor で使用
    public class PanMaxSpeedUpdatedAction : IUpdateInfoAction, IAction
    {
        /// <summary>
        /// MacAddress picks the camera the value belongs to. Like the value, it defaults to
        /// string.Empty, so an action built without setting it carries an empty string rather than
        /// null.
        /// </summary>
        public string MacAddress { get; set; } = string.Empty;
        /// <summary>
        /// Limits and speeds travel as text, not numbers, so any parsing or range check happens
        /// wherever the action is handled.
        /// </summary>
        public string MaximumPanSpeed { get; set; } = string.Empty;
    }

    // CameraDetectionProcessor, CameraStatePollingProcessor で使用
    public class TiltUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string Tilt { get; set; } = string.Empty;
    }

    public class TiltMinUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string MinimumTilt { get; set; } = string.Empty;
    }

    public class TiltMaxUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string MaximumTilt { get; set; } = string.Empty;
    }

    public class TiltMaxSpeedUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string MaximumTiltSpeed { get; set; } = string.Empty;
    }

    public class ZoomUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string Zoom { get; set; } = string.Empty;
    }

    public class ZoomMinUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string MinimumZoom { get; set; } = string.Empty;
    }

    public class ZoomMaxUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string MaximumZoom { get; set; } = string.Empty;
    }

    public class ZoomMaxSpeedUpdatedAction : IUpdateInfoAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public string MaximumZoomSpeed { get; set; } = string.Empty;
    }

    /// <summary>
    /// Carries only the camera's MacAddress and no error detail. It implements IPollingFailedAction
    /// in place of IUpdateInfoAction.
    /// </summary>
    public class FailedFetchInformtionAction : IPollingFailedAction, IAction
    {
        public string MacAddress { get; set; } = string.Empty;
    }

    public class StandbyUpdatedAction : IAction
    {
        public Status StandbyStatus { get; set; }
        public string MacAddress { get; set; } = string.Empty;
    }

    /// <summary>
    /// Has the same two fields as StandbyUpdatedAction; only the class tells a detected standby
    /// state from an updated one.
    /// </summary>
    public class StandbyDetectedAction : IAction
    {
        public Status StandbyStatus { get; set; }
        public string MacAddress { get; set; } = string.Empty;
    }

    public class TallyLampUpdatedAction : IAction
    {
        public bool TallyLampState { get; set; }
        public string MacAddress { get; set; } = string.Empty;
    }

    /// <summary>
    /// Unlike TallyLampUpdatedAction, which carries an on/off bool, this carries a TallyLampState
    /// value for the lamp's mode.
    /// </summary>
    public class TallyLampModeUpdatedAction : IAction
    {
        public TallyLampState TallyLampModeState { get; set; }
        public string MacAddress { get; set; } = string.Empty;
    }

    /// <summary>
    /// Carries nothing but MacAddress; the action's type alone reports the event.
    /// </summary>
    public class SessionOpenedAction : IAction
    {
        public string MacAddress { get; set; } = string.Empty;
    }

    public class CropUpdatedAction : IAction
    {
        public bool CropState { get; set; }
        public string MacAddress { get; set; } = string.Empty;
    }
}
