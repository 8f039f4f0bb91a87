/*
 * Messages for fetched Mco status, performance, licence and settings data; command results; start
 * and stop requests; bulk setting updates; configuration load and import outcomes; device
 * connection events; and single-field edits to roles, no-track areas and role sets. Most edit
 * actions carry an Id plus one changed value, so each editable field has its own small action
 * type. Many collections default to empty lists, but several request and result types leave theirs
 * unset, so those are null unless the sender fills them. A property marked required must be set in
 * the object initializer, or the code does not compile.
 */
using Redux;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using System.Collections.Generic;

namespace RoleSettingApp.Actions
{
    // To ViewModel
    public class McoStatusFetchedAction : IAction
    {
        /// <summary>
        /// ActiveRoleSet here is a plain int. McoStartRequestedAction instead carries an
        /// ActiveRoleSet object.
        /// </summary>
        public MachineStatus Status { get; set; }

        public int ActiveRoleSet { get; set; }
    }

    // To ViewModel
    public class PerformanceFetchedAction : IAction
    {
        public double Fps { get; set; }
        /// <summary>
        /// PerformanceScore starts as a new instance, so a handler gets a non-null score even if
        /// the sender sets only Fps.
        /// </summary>
        public PerformanceScore PerformanceScore { get; set; } = new PerformanceScore();
    }

    // To ViewModel
    public class McoLicenseFetchedAction : IAction
    {
        public LicenseStatus LicenseStatus { get; set; } = new LicenseStatus();
    }

    // To ViewModel
    public class VerificationFetchedAction : IAction
    {
        public Verification Verification { get; set; } = new Verification();
    }

    // To Model
    public class SettingInformationFetchedAction : IAction
    {
        public List<Camera> Cameras { get; set; } = new List<Camera>();

        /// <summary>
        /// Unlike every list and McoSettings beside it, this has no initializer, so it holds the
        /// type's default unless the sender sets it.
        /// </summary>
        public CalibrationSettingState CalibrationSetting { get; set; }

        public List<VirtualCamera> VirtualCameras { get; set; } = new List<VirtualCamera>();

        public List<RoleSet> RoleSets { get; set; } = new List<RoleSet>();

        public List<Role> Roles { get; set; } = new List<Role>();

        public McoSettings McoSettings { get; set; } = new McoSettings();

        public List<McoCamera> McoCameras { get; set; } = new List<McoCamera>();

        /// <summary>
        /// OverheadCameras are kept as a separate list of the same Camera type as Cameras, not
        /// mixed into it.
        /// </summary>
        public List<Camera> OverheadCameras { get; set; } = new List<Camera>();
    }
    #region Middleware

    /// <summary>
    /// Command実行完了アクション
    /// </summary>
    public class ControlCommandExecutedAction : IAction
    {
        public ControlResult Result { get; set; }
        /// <summary>
        /// Pairs one result with the command type, so a single action type reports every kind of
        /// control command.
        /// </summary>
        public ControlCommandType ControlCommandType { get; set; }
    }

    /// <summary>
    /// 設定系Command実行終了アクション
    /// </summary>
    public class SetControlCommandExecutedAction : IAction
    {
        public ControlResult PostResult { get; set; }
        /// <summary>
        /// Holds two results, PostResult and ControlResult, where ControlCommandExecutedAction
        /// holds one.
        /// </summary>
        public ControlResult ControlResult { get; set; }
        public ControlCommandType ControlCommandType { get; set; }
    }

    /// <summary>
    /// 複数の設定系Commandが同律で動くActionのために作られました。*Actionと違いRoleのみ操作する場合はこちらを使ってください
    /// </summary>
    public class SetCommandExecutedAction : IAction
    {
        public ControlResult PostResult { get; set; }
        /// <summary>
        /// DeleteResults holds one result per delete and has no initializer, so it is null unless
        /// the sender sets it. An empty list and a missing one are different states.
        /// </summary>
        public List<ControlResult> DeleteResults { get; set; }
        public SetCommandType SetCommandType { get; set; }
    }
    #endregion
    #region 動作切り替えボタン
    /// <summary>
    /// AutoTrackStart通知アクション
    /// </summary>
    public class StartStatusRequestedAction : IAction
    {

    }

    /// <summary>
    /// AutoTrack 開始要求アクション
    /// </summary>
    public class McoStartRequestedAction : IAction
    {
        /// <summary>
        /// An ActiveRoleSet object here, not the int used by McoStatusFetchedAction.
        /// </summary>
        public ActiveRoleSet ActiveRoleSet { get; set; }
    }

    /// <summary>
    /// AutoTrack 停止要求アクション
    /// </summary>
    public class McoStopRequestedAction : IAction
    {
    }

    /// <summary>
    /// EdgeBoxConnectedAction and EdgeBoxDisconnectedAction carry no data; only their types
    /// separate the two events.
    /// </summary>
    public class EdgeBoxConnectedAction : IAction
    {
    }

    public class EdgeBoxDisconnectedAction : IAction
    {
    }
    #endregion

    #region 設定画面

    #region 設定画面更新
    public class UpdateOverheadCamerasRequestedAction : IAction
    {
        /// <summary>
        /// Changed entries go in ModifyList as whole objects, while entries to drop are named only
        /// by int in RemoveList. Neither list has an initializer, so a sender must set both or a
        /// handler must allow null.
        /// </summary>
        public List<Camera> ModifyList { get; set; }
        public List<int> RemoveList { get; set; }
    }
    public class UpdateRoleSetsRequestedAction : IAction
    {
        public List<RoleSet> ModifyList { get; set; }

        /// <summary>
        /// Uses the same ModifyList and RemoveList pattern as the overhead camera request, with the
        /// same lack of initializers.
        /// </summary>
        public List<int> RemoveList { get; set; }
    }

    public class UpdateVirtualCamerasRequestedAction : IAction
    {
        public List<VirtualCamera> ModifyList { get; set; }

        public List<int> RemoveList { get; set; }
    }

    public class UpdateRolesRequestedAction : IAction
    {
        public List<Role> ModifyList { get; set; }

        /// <summary>
        /// Roles follow the same modify-and-remove shape as role sets and virtual cameras.
        /// </summary>
        public List<int> RemoveList { get; set; }
    }

    public class UpdateMcoSettingsTallyLockRequestedAction : IAction
    {
        public OnOff TallyLock { get; set; }
    }

    public class UpdateSystemTallyLockModeRequestedAction : IAction
    {
        public TallyLockMode TallyLockMode { get; set; }
    }

    public class UpdateMcoSettingsRetargetPolicyRequestedAction : IAction
    {
        /// <summary>
        /// Marked required, so the compiler rejects any initializer that omits the new policy.
        /// </summary>
        public required RetargetPolicy ModifyPolicy { get; set; }
    }

    public class UpdateMcoSettingsRequestedAction : IAction
    {
        /// <summary>
        /// Carries the whole McoSettings object. The tally-lock and retarget-policy requests above
        /// carry a single field each.
        /// </summary>
        public McoSettings Modify { get; set; }
    }

    public class UpdateStageSettingsRequestedAction : IAction
    {
        public required Stage Modify { get; set; }
    }

    public class UpdateNoTrackAreasRequestedAction : IAction
    {
        /// <summary>
        /// Required, and unlike the other list updates it has no RemoveList.
        /// </summary>
        public required List<NoTrackArea> ModifyList { get; set; }
    }
    #endregion
    #region システム

    public class MenuTabSelectChangedAction : IAction
    {
        public MenuTab SelectedTab { get; set; }
    }

    public class ApplicationConfigRestoredAction : IAction
    {
    }

    public class SystemInformationLoadFinishedAction : IAction
    {
        /// <summary>
        /// ConnectionSetting has no initializer, unlike the sections of LoadConfigSucceededAction.
        /// </summary>
        public SystemConnection ConnectionSetting { get; set; }
    }

    public class DeviceSettingLoadFinishedAction : IAction
    {
        public List<Camera> CameraList { get; set; } = new List<Camera>();
        public List<McoCamera> McoCameraList { get; set; } = new List<McoCamera>();
        public List<Camera> OverheadCameraList { get; set; } = new List<Camera>();
        /// <summary>
        /// Groups the device lists with Calibration, so device data arrives in one dispatch; each
        /// member defaults to an empty list or new object.
        /// </summary>
        public Calibration Calibration { get; set; } = new Calibration();
    }

    public class RoleSettingLoadFinishedAction : IAction
    {
        public List<RoleSet> RoleSetList { get; set; } = new List<RoleSet>();
        public List<VirtualCamera> VirtualCameraList { get; set; } = new List<VirtualCamera>();
        public List<Role> RoleList { get; set; } = new List<Role>();
        public McoSettings McoSettings { get; set; } = new McoSettings();
        public AdjustmentMethod AdjustmentMethods { get; set; } = new AdjustmentMethod();
        /// <summary>
        /// Role settings arrive as one bundle: role sets, virtual cameras, roles, McoSettings,
        /// adjustment methods and display units.
        /// </summary>
        public DisplayUnitSettings DisplayUnitSettings { get; set; } = new DisplayUnitSettings();
    }

    public class StageAndNoTrackAreaSettingLoadFinishedAction : IAction
    {
        public Stage Stage { get; set; } = new Stage();
        public List<NoTrackArea> NoTrackAreas { get; set; } = new List<NoTrackArea>();
    }

    public class ExportFileSucceededAction : IAction
    {
    }

    public class LoadConfigSucceededAction : IAction
    {
        public SystemConnection SystemConnection { get; set; } = new SystemConnection();
        /// <summary>
        /// Pairs sections with Does* flags, which default to false. McoCameras, OverheadCameras,
        /// AdjustmentMethod, McoSettings and DisplayUnitSettings have no flag of their own. Every
        /// section is initialized, so an unused one arrives empty rather than null.
        /// </summary>
        public bool DoesLoadSystemInformation { get; set; }

        public List<Camera> Cameras { get; set; } = new List<Camera>();
        public bool DoesLoadDeviceSetting { get; set; }

        public Calibration Calibration { get; set; } = new Calibration();
        public bool DoesLoadCalibrationSetting { get; set; }

        public List<McoCamera> McoCameras { get; set; } = new List<McoCamera>();
        public List<Camera> OverheadCameras { get; set; } = new List<Camera>();

        public List<RoleSet> RoleSets { get; set; } = new List<RoleSet>();
        public List<VirtualCamera> VirtualCameras { get; set; } = new List<VirtualCamera>();
        public List<Role> Roles { get; set; } = new List<Role>();
        public bool DoesLoadRoleSetting { get; set; }

        public AdjustmentMethod AdjustmentMethod { get; set; } = new AdjustmentMethod();

        public Stage Stage{ get; set; } = new Stage();
        public List<NoTrackArea> NoTrackAreas { get; set; } = new List<NoTrackArea>();
        /// <summary>
        /// One flag covers both Stage and NoTrackAreas, so they are loaded or skipped together.
        /// </summary>
        public bool DoesLoadStageAndNoTrackAreaSetting { get; set; }
        public McoSettings McoSettings { get; set; } = new McoSettings();
        public DisplayUnitSettings DisplayUnitSettings { get; set; } = new DisplayUnitSettings();
    }

    public class ImportConfigSucceededAction : IAction
    {
    }

    public class PollingStopSucceededAction : IAction
    {
        /// <summary>
        /// Carries only DoesImportDeviceSetting, which defaults to false unless the sender sets it.
        /// </summary>
        public bool DoesImportDeviceSetting { get; set; }
    }

    public class ImportFailedAction : IAction
    {
    }
    #endregion

    #region デバイス設定
    public class CameraListRestoredAction : IAction
    {
        /// <summary>
        /// Required, so the compiler rejects any initializer without the MacAddresses list.
        /// </summary>
        public required List<string> MacAddresses { get; set; }
    }

    public class CameraConnectionCompletedAction : IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public int Id { get; set; }

        /// <summary>
        /// Camera identity is sent both as MacAddress and as Id with IsOverheadCamea; the flag is
        /// required and must be set.
        /// </summary>
        public required bool IsOverheadCamea { get; set; }

        /// <summary>
        /// Fully qualified because this file does not import the Standby namespace that Actions.cs
        /// uses.
        /// </summary>
        public Models.States.Standby.Status StandbyStatus { get; set; }
    }

    public class UpdateRunningStateAction : IAction
    {
        public required string MacAddress { get; set; }

        /// <summary>
        /// Finds the camera by its required MacAddress. UpdateRunningStateByIdAction finds it by Id
        /// and IsOverheadCamea instead.
        /// </summary>
        public FunctionRunningState State { get; set; }
    }
    public class UpdateRunningStateByIdAction : IAction
    {
        public required int Id { get; set; }
        /// <summary>
        /// Id and IsOverheadCamea are both required, so neither can be left at its default by
        /// omission.
        /// </summary>
        public required bool IsOverheadCamea { get; set; }

        public FunctionRunningState State { get; set; }
    }

    public class ExecutePowerOnClickedAction : IAction
    {
        /// <summary>
        /// Required list, so one dispatch can target several cameras by MacAddress.
        /// </summary>
        public required List<string> MacAddresses { get; set; }
    }

    public class ReConnectButtonClickedAction : IAction
    {
        public string MacAddress { get; set; } = string.Empty;
        public int Id { get; set; }
        /// <summary>
        /// Spelled IsOverheadCamera here, while the connection and running-state actions use
        /// IsOverheadCamea.
        /// </summary>
        public required bool IsOverheadCamera { get; set; }
    }
    public class UpdateMcoCameraRequestedAction : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Camera starts as a new McoCamera, so it is non-null by default.
        /// </summary>
        public McoCamera Camera { get; set; } = new McoCamera();
    }
    #endregion

    #region MonitoringPage
    /// <summary>
    /// Derives from RoleSetChangedAction and inherits Value, so a type test such as "is
    /// RoleSetChangedAction" also matches this action.
    /// </summary>
    public class MonitoringRoleSetChangedAction : RoleSetChangedAction { }
    public class MonitoringPageChangedAction : IAction
    {
        public int PageNumber { get; set; }
    }
    #endregion

    #region NoTrackAreaSettingPage
    public class NoTrackAreaShapeUpdateAction : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Each no-track-area edit sends one field with the area's Id, so shape, size and offsets
        /// can change one at a time.
        /// </summary>
        public Shape Shape { get; set; }
    }
    public class NoTrackAreaWidthUpdateAction : IAction
    {
        public int Id { get; set; }
        public int Width { get; set; }
    }
    public class NoTrackAreaHeightUpdateAction : IAction
    {
        public int Id { get; set; }
        public int Height { get; set; }
    }
    public class NoTrackAreaHorizontalOffsetUpdateAction : IAction
    {
        public int Id { get; set; }
        public int HorizontalOffset { get; set; }
    }
    public class NoTrackAreaVerticalOffsetUpdateAction : IAction
    {
        public int Id { get; set; }
        public int VerticalOffset { get; set; }
    }
    #endregion

    #region OverheadCameraSettingPage
    public class OverheadCameraSettingSaveButtonClickedAction : IAction
    {
        /// <summary>
        /// Value defaults to an empty list, so saving with no cameras sends an empty list rather
        /// than null.
        /// </summary>
        public List<Camera> Value { get; set; } = new List<Camera>();
    }
    /// <summary>
    /// Has no fields; its type marks the step that follows the save click.
    /// </summary>
    public class AfterOverheadCameraSettingSaveButtonClickedAction : IAction
    {
        //空欄で構わない。
    }
    #endregion
    #region PoseInfo
    public class PoseDeviceFetchedAction : IAction
    {
        /// <summary>
        /// Pose has no initializer.
        /// </summary>
        public Pose Pose { get; set; }
    }

    public class UpdateIsPoseDeviceInfoDialogOpenedAction : IAction
    {
        public bool IsOpened { get; set; }
    }
    #endregion


    #region PtzControlDialog
    public class PtzSettingUpdatedActions : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Pan, tilt and zoom travel as required strings, so all three must be given together.
        /// </summary>
        public required string PanValue { get; set; }
        public required string TiltValue { get; set; }
        public required string ZoomValue { get; set; }
    }
    #endregion

    #region RoleSettingPage

    #region RoleDetail
    public class RoleDetailClearClickedAction : IAction
    {
        public int Id { get; set; }
    }
    public class RoleDetailRolePostChangedActions : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Value and Leader arrive together, so Leader is sent on every post change.
        /// </summary>
        public RolePost Value { get; set; }
        public int Leader { get; set; } // MonitoringPage1決め打ちのため暫定対応
    }
    public class RoleDetailRoleNameChangedActions : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Value has no initializer, unlike the string.Empty defaults in Actions.cs, so it can be
        /// null.
        /// </summary>
        public string Value { get; set; }
    }
    #endregion

    #region FreeModeSetting
    public class RoleDetailFreeTransferSensitivityChangedAction : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so null is a legal value distinct from any number.
        /// </summary>
        public int? Value { get; set; }
    }
    public class RoleDetailFreeLinkedTargetSizeRangeMinimumChangedAction : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }
    public class RoleDetailFreeLinkedTargetSizeRangeMaximumChangedAction : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Minimum and maximum are sent by separate actions. The follow-mode range below sends both
        /// at once.
        /// </summary>
        public int Value { get; set; }
    }
    public class RoleDetailFixPanPositionChangedActions : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Fixed pan, tilt and zoom positions travel as strings, matching the camera update
        /// actions.
        /// </summary>
        public string Value { get; set; }
    }
    public class RoleDetailFixTiltPositionChangedActions : IAction
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
    public class RoleDetailFixZoomPositionChangedActions : IAction
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
    #endregion

    #region FollowModeSetting
    public class RoleDetailFollowTargetChangedActions : IAction
    {
        public int Id { get; set; }
        public FollowTarget FollowTarget { get; set; }
        /// <summary>
        /// Sends TargetSize with the new follow target, so changing the target can also set a size
        /// in the same dispatch.
        /// </summary>
        public int TargetSize { get; set; }
    }
    public class RoleDetailFollowBasePointChangedAction : IAction
    {
        public int Id { get; set; }
        public BasePoint Value { get; set; }
    }
    public class RoleDetailFollowExcludeMainTargetChangedAction : IAction
    {
        public int Id { get; set; }
        public bool Value { get; set; }
    }
    public class RoleDetailFollowRelativeOrderChangedAction : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }
    public class RoleDetailFollowZoomChangedActions : IAction
    {
        public int Id { get; set; }
        public ZoomKind Value { get; set; }
    }
    public class RoleDetailFollowTargetSizeChangedActions : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Sets the target size on its own, apart from the sizes sent with the target and close-up
        /// changes.
        /// </summary>
        public int Value { get; set; }
    }
    public class RoleDetailFollowCompositionChangedActions : IAction
    {
        public int Id { get; set; }
        public FollowerComposition Value { get; set; }
    }
    public class RoleDetailFollowFaceDirectionSensitivityChangedActions : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }
    public class RoleDetailFollowFaceDirectionStrengthChangedActions : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }
    public class RoleDetailFollowFaceDirectionFrontCompositionChangedActions : IAction
    {
        public int Id { get; set; }
        public FrontComposition Value { get; set; }
    }
    public class RoleDetailFollowHeadHorizontalOffsetChangedActions : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }
    public class RoleDetailFollowHeadVerticalOffsetChangedActions : IAction
    {
        public int Id { get; set; }
        public HeadVerticalOffset Value { get; set; }
    }
    public class RoleDetailFollowTrackingSensitivityChangedActions : IAction
    {
        public int Id { get; set; }
        public Sensitivity Value { get; set; }
    }
    public class RoleDetailFollowTargetSizeRangeChangedActions : IAction
    {
        public int Id { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// Both bounds in one action, so a handler sees the pair as a whole rather than one bound
        /// at a time.
        /// </summary>
        public int MinValue { get; set; }
    }
    public class RoleDetailFollowerCloseUpFollowingChangedActions : IAction
    {
        public int Id { get; set; }
        public bool CloseUpFollowing { get; set; }
        /// <summary>
        /// TargetSize rides along with the close-up flag, as it does with the follow-target change.
        /// </summary>
        public int TargetSize { get; set; }
    }
    #endregion
    public class RoleDetailTallyLockModeChangedAction : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so null is a separate value from any TallyLockMode.
        /// </summary>
        public TallyLockMode? Value { get; set; }
    }
    public class RoleDetailFollowGroupTypeChangedAction : IAction
    {
        public int Id { get; set; }
        public GroupType Value { get; set; }
    }
    public class RoleDetailFollowGroupStartBaseChangedAction : IAction
    {
        public int Id { get; set; }
        /// <summary>
        /// Group start and end each take a base point plus an int index, sent as four separate
        /// actions.
        /// </summary>
        public GroupBasePoint Value { get; set; }
    }
    public class RoleDetailFollowGroupStartIndexChangedAction : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }
    public class RoleDetailFollowGroupEndBaseChangedAction : IAction
    {
        public int Id { get; set; }
        public GroupBasePoint Value { get; set; }
    }
    public class RoleDetailFollowGroupEndIndexChangedAction : IAction
    {
        public int Id { get; set; }
        public int Value { get; set; }
    }

    #endregion

    #region RoleSetSetting
    public class RoleSetSettingEditingStateChangedAction : IAction
    {
        /// <summary>
        /// Carries only the new EditState, with no Id, so it concerns the role set setting screen
        /// as a whole.
        /// </summary>
        public EditState Value { get; set; }
    }
    #endregion

    public class RoleSetChangedAction : IAction
    {
        /// <summary>
        /// Value is a plain int with no range check here. MonitoringRoleSetChangedAction reuses
        /// this field through inheritance.
        /// </summary>
        public int Value { get; set; }
    }
    #endregion
}
