/*
 * Turns each incoming Redux action into an updated McoState by matching the action's runtime type
 * in ReduceMcoState and handing its payload to one private helper. Each helper writes the new
 * values onto the passed-in state object and then returns a fresh McoState built from it, so the
 * store receives a new instance after every handled action. Lists and settings taken from actions
 * are mostly stored through CopyUtils.DeepCopy, with an empty or default object substituted when
 * the copy is null. Setting changes rebuild McoSettings, AdjustmentMethod or DisplayUnitSettings
 * instead of editing the previous objects.
 */
using System.Collections.Generic;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// Roleのストアに対するReducer群をまとめたクラス
    /// </summary>
    public class McoReducer
    {
        /// <summary>
        /// singleton instance
        /// </summary>
        public static McoReducer Instance { get; } = new McoReducer();


        /// <summary>
        /// コンストラクタ
        /// </summary>
        private McoReducer()
        {
        }


        /// <summary>
        /// Roleストアに対するReducer
        /// </summary>
        /// <param name="current">現在のRoleState</param>
        /// <param name="action">Redux.Catalogで定義されているactions</param>
        /// <returns>更新後のRoleState</returns>
        public McoState ReduceMcoState(McoState current, IAction action)
        {
            // Dispatch is by the action's concrete type. Verification progress uses three actions:
            // Fetching and FetchFailed only change VerificationFetchState, while Fetched also
            // stores the result. The discard arm returns current itself rather than a new
            // instance, so an unrelated action leaves the state reference unchanged.
            return action switch
            {
                McoStatusFetchedAction a => ReduceMcoStatus(current, a.Status, a.ActiveRoleSet),
                McoLicenseFetchedAction a => ReduceMcoLicense(current, a.LicenseStatus),
                PerformanceFetchedAction a => ReducePerformance(current, a.PerformanceScore, a.Fps),
                VerificationFetchingAction
                    => ReduceVerificationFetchState(current, VerificationFetchStatus.Fetching),
                VerificationFetchedAction a
                    => ReduceVerification(current, a.Verification),
                VerificationFetchFailedAction
                    => ReduceVerificationFetchState(current, VerificationFetchStatus.Failed),
                SettingInformationFetchedAction a
                    => ReduceSettingInformation(current, a.VirtualCameras, a.RoleSets, a.Roles, a.McoSettings, a.McoCameras),
                ControlCommandExecutedAction a
                    => ReduceControlResult(current, a.ControlCommandType, a.Result),
                SetControlCommandExecutedAction a
                    => ReduceSetControlCommandResult(current, a.ControlCommandType, a.PostResult, a.ControlResult),
                SetCommandExecutedAction a
                    => ReduceSetCommandResult(current, a.PostResult, a.DeleteResults, a.SetCommandType),
                DeviceCameraSettingSaveButtonClickedAction a
                    => ReduceMcoCameraSettingResult(current, a.McoCameras),
                RoleSetSettingSaveRequestedAction a
                    => ReducerRoleSetSettingSave(current, a.RoleSetList, a.VirtualCameraList, a.RoleList),
                DeviceSettingLoadFinishedAction a 
                    => ReduceDeviceSettingResult(current, a.McoCameraList),
                RoleSettingLoadFinishedAction a
                    => ReducerRoleSettingResult(current, a.VirtualCameraList, a.RoleSetList, a.RoleList, a.AdjustmentMethods, a.McoSettings, a.DisplayUnitSettings),
                PollingStopSucceededAction
                    => ReducePollingStopForImportResult(current),
                UpdateSystemTallyLockModeRequestedAction a 
                    => ReduceSystemTallyLockMode(current, a.TallyLockMode),
                CompositionAdjustmentMethodChangedAction a 
                    => ReduceModCompositionAdjustmentMethodChange(current, a.Composition),
                UpdateMcoSettingsRetargetPolicyRequestedAction a 
                    => ReduceRetargetPolicy(current, a.ModifyPolicy),
                DisplayUnitSettingsSelectAction a
                    => ReduceDisplayUnitSettings(current, a.DisplayUnit),
                _ => current
            };
        }

        /// <summary>
        /// Verification取得のReducer
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="verification">Mco動作環境情報ディテクター ResponseJSON</param>
        /// <returns>更新後のRoleState</returns>
        private static McoState ReduceVerification(McoState current, Verification verification)
        {
            // The payload is deep-copied so later changes to the action's object cannot reach the
            // stored state; a null copy becomes an empty Verification.
            current.Verification = CopyUtils.DeepCopy(verification) ?? new Verification();
            // Setting Fetched in the same step as the data keeps the status and the stored
            // verification in step with each other.
            current.VerificationFetchState = VerificationFetchStatus.Fetched;
            return new McoState(current);
        }
        
        /// <summary>
        /// Verification取得進捗状況変化のReducer
        /// </summary>
        /// <param name="current">現在の状態</param>
        /// <param name="state">最新の取得状態</param>
        /// <returns>更新後のRoleState</returns>
        private static McoState ReduceVerificationFetchState(McoState current, VerificationFetchStatus state)
        {
            // Only the status changes and the previously stored Verification stays in place, so
            // after Failed the last fetched verification is still held in the state.
            current.VerificationFetchState = state;
            return new McoState(current);
        }
        
        /// <summary>
        /// mco情報の初期化
        /// </summary>
        McoState InitializeInformation(McoState current)
        {
            current.Status = MachineStatus.None;
            current.LicenseStatus = new LicenseStatus();
            current.ActiveRoleSet = new ActiveRoleSet();
            current.RoleSets = new List<RoleSet>();
            current.VirtualCameras = new List<VirtualCamera>();
            current.Roles = new List<Role>();
            current.Settings = new McoSettings();
            current.ActiveRoleResult = new ControlResult();
            current.CamerasResult = new SetCommandResult();
            current.OverheadCamerasResult = new SetCommandResult();
            current.RoleSetsResult = new SetCommandResult();
            current.VirtualCamerasResult = new SetCommandResult();
            current.RolesResult = new SetCommandResult();
            current.SettingsResult = new SetCommandResult();
            current.StartResult = new ControlResult();
            current.StopResult = new ControlResult();
            current.CamerasResult = new SetCommandResult();
            current.OverheadCamerasResult = new SetCommandResult();
            return current;
        }
        
        /// <summary>
        /// ロール設定情報のReducer
        /// </summary>
        McoState ReduceRoleSetting(McoState current, List<RoleSet> roleSets, List<VirtualCamera> virtualCameras, List<Role> roles)
        {
            if (roleSets != null && virtualCameras != null && roles != null)
            {
                current.RoleSets = CopyUtils.DeepCopy(roleSets) ?? new List<RoleSet>();
                current.VirtualCameras = CopyUtils.DeepCopy(virtualCameras) ?? new List<VirtualCamera>();
                current.Roles = CopyUtils.DeepCopy(roles) ?? new List<Role>();
            }
            return new McoState(current);
        }
        
        /// <summary>
        /// ステータスのReducer
        /// </summary>
        private McoState ReduceMcoStatus(McoState current, MachineStatus status, int activeRoleSet)
        {
            // The Id is written into the existing ActiveRoleSet object instead of replacing it, so
            // ActiveRoleSet must already be non-null and its other members keep their values.
            current.Status = status;
            current.ActiveRoleSet.Id = activeRoleSet;
            return new McoState(current);
        }

        /// <summary>
        /// パフォーマンスのReducer
        /// </summary>
        private McoState ReducePerformance(McoState current, PerformanceScore score, double fps)
        {
            // Level and Status are copied field by field into the existing Score object instead of
            // storing the passed PerformanceScore, so Performance and Performance.Score must
            // already exist and score must not be null.
            current.Performance.Score.Level = score.Level;
            current.Performance.Score.Status = score.Status;
            current.Performance.Fps = fps;
            return new McoState(current);
        }
        
        /// <summary>
        /// ライセンスのReducer
        /// </summary>
        private McoState ReduceMcoLicense(McoState current, LicenseStatus licenseStatus)
        {
            // Unlike the list payloads, the licence object is stored as passed, without DeepCopy.
            current.LicenseStatus = licenseStatus;
            return new McoState(current);
        }

        /// <summary>
        /// mcoセッティング情報のReducer
        /// </summary>
        McoState ReduceSettingInformation(McoState current,
            List<VirtualCamera> virtualCameras,
            List<RoleSet> roleSets,
            List<Role> roles,
            McoSettings settings,
            List<McoCamera> cameras)
        {
            // All five parts of the fetched setting information replace the stored ones; each is
            // deep-copied, and a null copy falls back to an empty list or a default McoSettings,
            // so a missing payload clears that part instead of keeping the old data.
            current.VirtualCameras = CopyUtils.DeepCopy(virtualCameras) ?? new List<VirtualCamera>();
            current.RoleSets = CopyUtils.DeepCopy(roleSets) ?? new List<RoleSet>();
            current.Roles = CopyUtils.DeepCopy(roles) ?? new List<Role>();
            current.Settings = CopyUtils.DeepCopy(settings) ?? new McoSettings();
            current.Cameras = CopyUtils.DeepCopy(cameras) ?? new List<McoCamera>();
            return new McoState(current);
        }

        /// <summary>
        /// stopのReducer
        /// </summary>
        McoState ReduceControlResult(McoState current, ControlCommandType controlCommandType, ControlResult result)
        {
            // Only a Stop command records its result; any other command type still yields a new
            // state instance with nothing changed. Start results arrive through
            // SetControlCommandExecutedAction instead.
            if (controlCommandType == ControlCommandType.Stop)
                current.StopResult = result;
            return new McoState(current);
        }
        
        /// <summary>
        /// アクティブロールセットのReducer
        /// </summary>
        McoState ReduceSetControlCommandResult(McoState current, ControlCommandType controlCommandType,
            ControlResult postResult, ControlResult controlResult)
        {
            // For Start, controlResult goes to StartResult and postResult goes to
            // ActiveRoleResult; other command types change nothing.
            if (controlCommandType == ControlCommandType.Start)
            {
                current.StartResult = controlResult;
                current.ActiveRoleResult = postResult;
            }
            return new McoState(current);
        }

        /// <summary>
        /// 配置物、ロールセット、仮想カメラ、ロール、Mco設定の登録Reducer
        /// </summary>
        McoState ReduceSetCommandResult(McoState current, ControlResult postResult,
            List<ControlResult> deleteResults, SetCommandType setCommandType)
        {
            // Each case writes PostResult and DeleteResults onto the existing result object of
            // that category, so those objects must already be non-null, and the delete list is
            // stored by reference. A SetCommandType with no case here leaves every result as it
            // was.
            switch (setCommandType)
            {
                case SetCommandType.OverheadCameras:
                    current.OverheadCamerasResult.PostResult = postResult;
                    current.OverheadCamerasResult.DeleteResults = deleteResults;
                    break;
                case SetCommandType.RoleSets:
                    current.RoleSetsResult.PostResult = postResult;
                    current.RoleSetsResult.DeleteResults = deleteResults;
                    break;
                case SetCommandType.VirtualCameras:
                    current.VirtualCamerasResult.PostResult = postResult;
                    current.VirtualCamerasResult.DeleteResults = deleteResults;
                    break;
                case SetCommandType.Roles:
                    current.RolesResult.PostResult = postResult;
                    current.RolesResult.DeleteResults = deleteResults;
                    break;
                case SetCommandType.McoSettings:
                    current.SettingsResult.PostResult = postResult;
                    current.SettingsResult.DeleteResults = deleteResults;
                    break;
            }
            // A new instance is returned even when no case matched, so every
            // SetCommandExecutedAction produces a new state reference.
            return new McoState(current);
        }

        /// <summary>
        /// カメラセッティング設定完了のReducer
        /// </summary>
        McoState ReduceMcoCameraSettingResult(McoState current, List<McoCamera> mcoCameraList)
        {
            // Saving camera settings and finishing a device load both replace Cameras the same
            // way: a deep copy, or an empty list when the copy is null.
            current.Cameras = CopyUtils.DeepCopy(mcoCameraList) ?? new List<McoCamera>();
            return new McoState(current);
        }
        
        /// <summary>
        /// デバイス設定情報取得完了のReducer
        /// </summary>
        McoState ReduceDeviceSettingResult(McoState current, List<McoCamera> mcoCameraList)
        {
            current.Cameras = CopyUtils.DeepCopy(mcoCameraList) ?? new List<McoCamera>();
            return new McoState(current);
        }
        
        /// <summary>
        /// ロールセット設定保存のReducer
        /// </summary>
        private McoState ReducerRoleSetSettingSave(McoState current, List<RoleSet> roleSetList, List<VirtualCamera> virtualCameraList, List<Role> roleList)
        {
            // Saving role sets replaces the three role-related lists together, each deep-copied
            // with an empty-list fallback; Settings, Cameras and the display and adjustment
            // options are left untouched.
            current.RoleSets = CopyUtils.DeepCopy(roleSetList) ?? new List<RoleSet>();
            current.VirtualCameras = CopyUtils.DeepCopy(virtualCameraList) ?? new List<VirtualCamera>();
            current.Roles = CopyUtils.DeepCopy(roleList) ?? new List<Role>();
            return new McoState(current);
        }

        /// <summary>
        /// ロール設定情報取得完了のReducer
        /// </summary>
        McoState ReducerRoleSettingResult(McoState current,
            List<VirtualCamera> virtualCameras,
            List<RoleSet> roleSets,
            List<Role> roles,
            AdjustmentMethod adjustmentMethod,
            McoSettings mcoSettings,
            DisplayUnitSettings displayUnitSettings)
        {
            // 参照の切り離し
            current.VirtualCameras = CopyUtils.DeepCopy(virtualCameras) ?? new List<VirtualCamera>();
            current.RoleSets = CopyUtils.DeepCopy(roleSets) ?? new List<RoleSet>();
            current.Roles = CopyUtils.DeepCopy(roles) ?? new List<Role>();
            // AdjustmentMethod and DisplayUnitSettings fall back to default objects when their
            // copy is null.
            current.AdjustmentMethod = CopyUtils.DeepCopy(adjustmentMethod) ?? new AdjustmentMethod();
            current.DisplayUnitSettings = CopyUtils.DeepCopy(displayUnitSettings) ?? new DisplayUnitSettings();
            // Settings is rebuilt rather than deep-copied: TallyLock is kept from the current
            // state, while TallyLockMode and RetargetPolicy come from the loaded mcoSettings,
            // which therefore must not be null. Any other McoSettings members return to their
            // defaults.
            current.Settings = new McoSettings() { TallyLock = current.Settings.TallyLock, TallyLockMode = mcoSettings.TallyLockMode, RetargetPolicy = mcoSettings.RetargetPolicy };
            return new McoState(current);
        }

        /// <summary>
        /// インポートするための停止したのReducer
        /// </summary>
        private McoState ReducePollingStopForImportResult(McoState current)
        {
            // Stopping polling before an import resets Status to None and ActiveRoleSet.Id to 0 on
            // the existing object; lists, settings and command results are kept.
            current.Status = MachineStatus.None;
            current.ActiveRoleSet.Id = 0;
            return new McoState(current);
        }

        /// <summary>
        /// システムタリーのモード変更のReducer
        /// </summary>
        private McoState ReduceSystemTallyLockMode(McoState current, TallyLockMode tallyLockMode)
        {
            // A new McoSettings is built so the previous Settings object is not modified;
            // TallyLock and RetargetPolicy are carried over and only TallyLockMode changes.
            // Members not listed here get their default values.
            current.Settings = new McoSettings() { TallyLock = current.Settings.TallyLock, TallyLockMode = tallyLockMode, RetargetPolicy = current.Settings.RetargetPolicy };
            return new McoState(current);
        }
        
        /// <summary>
        /// リターゲットのポリシー変更
        /// </summary>
        private McoState ReduceRetargetPolicy(McoState current, RetargetPolicy retargetPolicy)
        {
            // Same rebuild pattern as the tally lock mode change, except that only RetargetPolicy
            // takes the new value.
            current.Settings = new McoSettings() { TallyLock = current.Settings.TallyLock, TallyLockMode = current.Settings.TallyLockMode, RetargetPolicy = retargetPolicy};
            return new McoState(current);
        }

        /// <summary>
        /// Mod構図調整方式変更のReducer
        /// </summary>
        private McoState ReduceModCompositionAdjustmentMethodChange(McoState current, Composition value)
        {
            // The whole AdjustmentMethod is replaced, so only CompositionAdjustment carries a
            // value and any other member of the previous AdjustmentMethod returns to its default.
            current.AdjustmentMethod = new AdjustmentMethod { CompositionAdjustment = value };
            return new McoState(current);
        }

        /// <summary>
        /// 表示ユニット単位のReducer
        /// </summary>
        private McoState ReduceDisplayUnitSettings(McoState current, DisplayUnit value)
        {
            // DisplayUnitSettings is likewise replaced with a new object holding only the selected
            // DisplayUnit.
            current.DisplayUnitSettings = new DisplayUnitSettings { DisplayUnit = value };
            return new McoState(current);
        }
    }
}
