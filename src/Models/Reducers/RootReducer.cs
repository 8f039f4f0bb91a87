/*
 * Routes each dispatched action to the sub-reducers whose slice it can change, and builds a new
 * root State from their results. ReduceState first asks each private predicate whether the action
 * belongs to its slice. For each matching slice it calls that slice's singleton reducer with only
 * that slice and the action. Every other slice's reference is copied across unchanged. The
 * predicates are independent of each other, so one action can update several slices in the same
 * dispatch. The class keeps no mutable state and is reached through its static Instance.
 */
namespace RoleSettingApp.Models.Reducers
{
    using Redux;
    using RoleSettingApp.Models.States;

    /// <summary>
    /// ルートリデューサクラス
    /// </summary>
    public class RootReducer
    {
        /// <summary>
        /// 初期化処理
        /// </summary>
        private RootReducer()
        {
        }

        /// <summary>
        /// ステート更新処理の定義
        /// </summary>
        /// <param name="state">更新予定の状態</param>
        /// <param name="action">アクション</param>
        /// <returns>更新後の状態</returns>
        public State ReduceState(State state, IAction action)
        {
            // All predicates run first, each on the same action, and none sees another's result,
            // so one action can match several slices. For example, SettingInformationFetchedAction
            // returns true from the Mco, Device and Calibration predicates. Those three reducers
            // run, and the other seven slices of the new State are the same objects as before.
            var isApplicationStateTargetAction = this.ConfirmAppliStateActions(action);
            var isMcoStateTargetAction = this.ConfirmMcoStateActions(action);
            var isDeviceStateTargetAction = this.ConfirmDeviceStateActions(action);
            var isRoleSetSettingTargetAction = this.ConfirmRoleSetSettingActions(action);
            var isVirtualCameraSettingTargetAction = this.ConfirmVirtualCameraSettingActions(action);
            var isVirtualCameraDetailSettingTargetAction = this.ConfirmVirtualCameraDetailSettingActions(action);
            var isRoleSettingTargetAction = this.ConfirmRoleSettingActions(action);
            var isRoleDetailSettingTargetAction = this.ConfirmRoleDetailSettingActions(action);
            var isDeviceSettingTargetAction = this.ConfirmDeviceSettingActions(action);
            var isVideoStateTargetActions = this.ConfirmVideoStateActions(action);
            var isCalibrationSettingTargetAction = this.ConfirmCalibrationSettingActoions(action);
            var isAnalysisTargetAction = this.ConfirmAnalysisActoions(action);

            // A new State object is returned on every call, even when no predicate matched. In
            // that case every slice is the previous reference, so comparing any slice with the
            // prior state by reference shows no change. A slice reducer only ever receives its own
            // slice and the action, never the whole State, so it cannot read another slice here.
            return new State
            {
                ApplicationState = isApplicationStateTargetAction ? ApplicationReducer.Instance.ReduceApplicationState(state.ApplicationState, action) : state.ApplicationState,
                McoState = isMcoStateTargetAction ? McoReducer.Instance.ReduceMcoState(state.McoState, action) : state.McoState,
                DeviceState = isDeviceStateTargetAction ? DeviceReducer.Instance.ReduceDeviceState(state.DeviceState, action) : state.DeviceState,
                RoleSetSettingState = isRoleSetSettingTargetAction ? RoleSetSettingReducer.Instance.ReduceRoleSetSetting(state.RoleSetSettingState, action) : state.RoleSetSettingState,
                RoleSettingState = isRoleSettingTargetAction ? RoleSettingReducer.Instance.ReduceRoleSetting(state.RoleSettingState, action) : state.RoleSettingState,
                RoleDetailSettingState = isRoleDetailSettingTargetAction ? RoleDetailSettingReducer.Instance.ReduceRoleDetailSetting(state.RoleDetailSettingState, action) : state.RoleDetailSettingState,
                VirtualCameraSettingState = isVirtualCameraSettingTargetAction ? VirtualCameraSettingReducer.Instance.ReduceVirtualCameraSetting(state.VirtualCameraSettingState, action) : state.VirtualCameraSettingState,
                VideoState = isVideoStateTargetActions ? VideoReducer.Instance.ReduceVideoState(state.VideoState, action) : state.VideoState,
                CalibrationSettingState = isCalibrationSettingTargetAction ? CalibrationSettingReducer.Instance.ReduceCalibrationSetting(state.CalibrationSettingState, action) : state.CalibrationSettingState,
                AnalysisState = isAnalysisTargetAction ? AnalysisReducer.Instance.ReduceAnalysis(state.AnalysisState, action) : state.AnalysisState,
            };
        }

        /// <summary>
        /// アプリケーションリデューサに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmAppliStateActions(IAction action)
        {
            // Each is test also matches types that derive from or implement the named type, so
            // such actions are routed here too. PollingStopSucceededAction also appears in the Mco
            // and Device predicates, so that one action updates all three slices.
            // MainWindowClosingAction is shared with the video predicate, so closing also clears
            // the video list.
            if (action is Actions.MainWindowClosingAction
                || action is Actions.SystemConnectionSettingsApplyBuutonClickedAction
                || action is Actions.SystemInformationLoadFinishedAction
                || action is Actions.FailureDetectedAction
                || action is Actions.ConfirmedResultedAction
                || action is Actions.ExportFileSucceededAction
                || action is Actions.ExportFinishedAction
                || action is Actions.LoadConfigSucceededAction
                || action is Actions.ImportButtonClickedAction
                || action is Actions.PollingStopSucceededAction
                || action is Actions.ImportFailedAction
                || action is Actions.ImportConfigSucceededAction
                || action is Actions.MenuTabSelectChangedAction
                || action is Actions.SettingEditingChangedAction
                || action is Actions.MonitoringPageChangedAction
                || action is Actions.UpdateIsCameraMeasurementDialogOpenedAction
                || action is Actions.UpdateIsMeasuringAction
                || action is Actions.UpdateIsPoseDeviceInfoDialogOpenedAction
                || action is Actions.CameraRowSelectedActions
                || action is Actions.UpdateIsDetectionVisualizationVisibleAction
                || action is Actions.FpsLimitedSettingAction
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// McoStateに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmMcoStateActions(IAction action)
        {
            // SettingInformationFetchedAction, ControlCommandExecutedAction,
            // SetCommandExecutedAction, both camera-setting save clicks and
            // DeviceSettingLoadFinishedAction are also in the device predicate. Each of them is
            // therefore handled by McoReducer and DeviceReducer in the same dispatch, each seeing
            // only its own slice. An action added to only one of these lists updates only that
            // slice.
            if (action is Actions.McoStatusFetchedAction
                || action is Actions.McoLicenseFetchedAction
                || action is Actions.SettingInformationFetchedAction
                || action is Actions.ControlCommandExecutedAction
                || action is Actions.SetControlCommandExecutedAction
                || action is Actions.SetCommandExecutedAction
                || action is Actions.DeviceCameraSettingSaveButtonClickedAction
                || action is Actions.OverheadCameraSettingSaveButtonClickedAction
                || action is Actions.RoleSetSettingSaveRequestedAction
                || action is Actions.DeviceSettingLoadFinishedAction
                || action is Actions.RoleSettingLoadFinishedAction
                || action is Actions.PollingStopSucceededAction
                || action is Actions.PerformanceFetchedAction
                || action is Actions.UpdateSystemTallyLockModeRequestedAction
                || action is Actions.CompositionAdjustmentMethodChangedAction
                || action is Actions.UpdateMcoSettingsRetargetPolicyRequestedAction
                || action is Actions.VerificationFetchingAction
                || action is Actions.VerificationFetchedAction
                || action is Actions.VerificationFetchFailedAction
                || action is Actions.DisplayUnitSettingsSelectAction
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// DeviceStateに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmDeviceStateActions(IAction action)
        {
            // IUpdateInfoAction and IPollingFailedAction are matched by type test like the rest,
            // so any action assignable to them reaches DeviceReducer.
            // CameraConnectionCompletedAction, StandbyUpdatedAction, IPollingFailedAction and
            // CameraConnectFailedAction are also in the video predicate. For those actions, a
            // camera's device record and its video entry change in the same dispatch.
            if (action is Actions.SettingInformationFetchedAction
                || action is Actions.ControlCommandExecutedAction
                || action is Actions.SetCommandExecutedAction
                || action is Actions.DeviceCameraSettingSaveButtonClickedAction
                || action is Actions.OverheadCameraSettingSaveButtonClickedAction
                || action is Actions.DeviceSettingLoadFinishedAction
                || action is Actions.IUpdateInfoAction
                || action is Actions.CameraConnectionCompletedAction
                || action is Actions.CameraListConnectInitializedAction
                || action is Actions.UpdateRunningStateAction
                || action is Actions.UpdateRunningStateByIdAction
                || action is Actions.StateBecameIndefiniteAction
                || action is Actions.CameraConnectFailedAction
                || action is Actions.CameraConnectFailedFromCameraIdAction
                || action is Actions.TallyLampUpdatedAction
                || action is Actions.TallyLampModeUpdatedAction
                || action is Actions.IPollingFailedAction
                || action is Actions.StandbyUpdatedAction
                || action is Actions.ResumePollingAfterRecoveryAction
                || action is Actions.EdgeBoxDisconnectedAction
                || action is Actions.PollingStopSucceededAction
                || action is Actions.PoseDeviceFetchedAction
                || action is Actions.CropUpdatedAction
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// RoleSetSettingに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmRoleSetSettingActions(IAction action)
        {
            // RoleSetSettingEditingStateChangedAction is also accepted by the virtual camera and
            // role predicates, so an editing-state change reaches all three setting slices
            // together. VirtualCameraDetailClearButtonClickedAction is shared with the virtual
            // camera predicate. RoleDetailClearClickedAction and RoleDetailRolePostChangedActions
            // are shared with the role predicate.
            if (action is Actions.ApplyRoleSetSettingRequestedAction
                || action is Actions.McoRoleSetsChangedAction
                || action is Actions.RoleSetSettingEditingStateChangedAction
                || action is Actions.VirtualCameraDetailClearButtonClickedAction
                || action is Actions.RoleDetailClearClickedAction
                || action is Actions.RelationshipDiagramChangedAction
                || action is Actions.RoleDetailRolePostChangedActions
                || action is Actions.RoleDiagramChangedActions
                || action is Actions.RoleSetNameChangedAction
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// VirtualCameraSettingに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmVirtualCameraSettingActions(IAction action)
        {
            // RoleSetChangedAction is accepted here and by the role predicate, but not by the
            // role-set predicate above. A RoleSetChangedAction therefore updates the virtual
            // camera and role slices while the role-set slice keeps its previous object.
            if (action is Actions.RoleSetChangedAction
                || action is Actions.McoVirtualCamerasChangedAction
                || action is Actions.RoleSetSettingEditingStateChangedAction
                || action is Actions.VirtualCameraDetailClearButtonClickedAction
                || action is Actions.VirtualCameraDetailCameraNameChangedAction
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// VirtualCameraDetailSettingに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmVirtualCameraDetailSettingActions(IAction action)
        {
            if (action is Actions.VirtualCameraRowSelectedActions)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// RoleSettingに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmRoleSettingActions(IAction action)
        {
            // Every role-detail edit is listed here by its own type, and a type that is not listed
            // never reaches RoleSettingReducer. A new role-detail action must therefore be added
            // here as well as handled in that reducer. Several of these types are also accepted by
            // the role-set predicate, so those edits update both slices.
            if (action is Actions.RoleSetChangedAction
                || action is Actions.McoRolesChangedAction
                || action is Actions.RoleSetSettingEditingStateChangedAction
                || action is Actions.RoleDetailClearClickedAction
                || action is Actions.RoleDetailRolePostChangedActions
                || action is Actions.RoleDetailRoleNameChangedActions
                || action is Actions.RoleDetailFreeTransferSensitivityChangedAction
                || action is Actions.RoleDetailFreeLinkedTargetSizeRangeMinimumChangedAction
                || action is Actions.RoleDetailFreeLinkedTargetSizeRangeMaximumChangedAction
                || action is Actions.RoleDetailFixPanPositionChangedActions
                || action is Actions.RoleDetailFixTiltPositionChangedActions
                || action is Actions.RoleDetailFixZoomPositionChangedActions
                || action is Actions.RoleDetailFollowTargetChangedActions
                || action is Actions.RoleDetailFollowBasePointChangedAction
                || action is Actions.RoleDetailFollowExcludeMainTargetChangedAction
                || action is Actions.RoleDetailFollowRelativeOrderChangedAction
                || action is Actions.RoleDetailFollowZoomChangedActions
                || action is Actions.RoleDetailFollowTargetSizeChangedActions
                || action is Actions.RoleDetailFollowCompositionChangedActions
                || action is Actions.RoleDetailFollowFaceDirectionSensitivityChangedActions
                || action is Actions.RoleDetailFollowFaceDirectionStrengthChangedActions
                || action is Actions.RoleDetailFollowFaceDirectionFrontCompositionChangedActions
                || action is Actions.RoleDetailFollowHeadHorizontalOffsetChangedActions
                || action is Actions.RoleDetailFollowHeadVerticalOffsetChangedActions
                || action is Actions.RoleDetailFollowTrackingSensitivityChangedActions
                || action is Actions.RoleDetailFollowTargetSizeRangeChangedActions
                || action is Actions.RoleDetailFollowerCloseUpFollowingChangedActions
                || action is Actions.RoleDetailTallyLockModeChangedAction
                || action is Actions.RoleDetailFollowGroupTypeChangedAction
                || action is Actions.RoleDetailFollowGroupStartBaseChangedAction
                || action is Actions.RoleDetailFollowGroupStartIndexChangedAction
                || action is Actions.RoleDetailFollowGroupEndBaseChangedAction
                || action is Actions.RoleDetailFollowGroupEndIndexChangedAction
                || action is Actions.PtzSettingUpdatedActions
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// RoleDetailSettingに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmRoleDetailSettingActions(IAction action)
        {
            // RoleRowSelectedActions is the only action that reaches RoleDetailSettingReducer. All
            // role-detail edits are routed to the role slice instead, so the detail slice keeps
            // its value while those edits are made.
            if (action is Actions.RoleRowSelectedActions)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// DeviceSettingReducerに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmDeviceSettingActions(IAction action)
        {
            if (action is Actions.ApplyDeviceSettingRequestedAction)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// VideoReducerに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmVideoStateActions(IAction action)
        {
            // The conditional operator binds more loosely than ||, so the whole || chain is the
            // else branch. For ImportButtonClickedAction the result is only its
            // DoesImportDeviceSetting flag; for any other action it is the chain. An import click
            // with the flag false leaves the video list and its change type untouched. With the
            // flag true, VideoReducer empties the list and sets the change type to Initial.
            return action is Actions.ImportButtonClickedAction act
                ? act.DoesImportDeviceSetting :
                    action is Actions.CameraConnectionCompletedAction
                    || action is Actions.CameraListRestoredAction
                    || action is Actions.ImageFetchedAction
                    || action is Actions.ImageFetchingAction
                    || action is Actions.IPollingFailedAction
                    || action is Actions.MainWindowClosingAction
                    || action is Actions.ConnectedCameraRemovedAction
                    || action is Actions.StandbyUpdatedAction
                    || action is Actions.CameraConnectFailedAction;
        }

        /// <summary>
        /// CalibrationSettingReducerに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmCalibrationSettingActoions(IAction action)
        {
            // AnalysisFetchedAction is matched here and by the analysis predicate.
            // MenuTabSelectChangedAction and UpdateIsCameraMeasurementDialogOpenedAction are
            // shared with the application predicate. DeviceSettingLoadFinishedAction also reaches
            // the Mco and Device slices. Each of these actions therefore updates calibration
            // together with other slices in one dispatch.
            if (action is Actions.SettingInformationFetchedAction
                || action is Actions.StageWidthUpdateAction
                || action is Actions.StageHeightUpdateAction
                || action is Actions.StageHorizontalOffsetUpdateAction
                || action is Actions.StageVerticalOffsetUpdateAction
                || action is Actions.AnalysisFetchedAction
                || action is Actions.NoTrackAreaWidthUpdateAction
                || action is Actions.NoTrackAreaHeightUpdateAction
                || action is Actions.NoTrackAreaHorizontalOffsetUpdateAction
                || action is Actions.NoTrackAreaVerticalOffsetUpdateAction
                || action is Actions.NoTrackAreaShapeUpdateAction
                || action is Actions.CalibrationCameraListRowSelectedAction
                || action is Actions.DeviceSettingLoadFinishedAction
                || action is Actions.StageAndNoTrackAreaSettingLoadFinishedAction
                || action is Actions.ClickedGetLastCalibrationSettingButtonAction
                || action is Actions.UpdateStageSettingsRequestedAction
                || action is Actions.UpdateNoTrackAreasRequestedAction
                || action is Actions.DeleteModifySettingAction
                || action is Actions.MenuTabSelectChangedAction
                || action is Actions.BaselineDistanceUpdateAction
                || action is Actions.UpdateIsCameraMeasurementDialogOpenedAction
                || action is Actions.FloorMarkerIdUpdateAction
                || action is Actions.FlipModeUpdateAction
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// AnalysisSettingに影響を与えるアクションか確認
        /// </summary>
        /// <param name="action">アクション</param>
        /// <returns>アクションの確認結果</returns>
        private bool ConfirmAnalysisActoions(IAction action)
        {
            // AnalysisFetchedAction is the only action that reaches AnalysisReducer, and it also
            // reaches the calibration slice in the same dispatch.
            if (action is Actions.AnalysisFetchedAction)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// インスタンスの生成
        /// </summary>
        public static RootReducer Instance { get; } = new RootReducer();
    }
}
