/*
 * Computes the next application state for each dispatched action. ReduceApplicationState builds a
 * fresh ApplicationState and fills every property by passing its previous value and the action to
 * a small per-field reducer, which keeps the value unless the action is one it handles. The
 * connection settings and the same-PC flag respond to the same two actions, and the same-PC flag
 * comes from IsLocalIpAddress, which resolves host names through DNS. The import-config reducer is
 * the only one that also edits the camera objects it holds. Closing the main window discards all
 * state.
 */
using RoleSettingApp.Actions;
using Redux;
using System.Linq;
using System.Net;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Reducers
{
    /// <summary>
    /// ApplicationReducer
    /// </summary>
    public class ApplicationReducer
    {
        /// <summary>
        /// Private so that Instance is the only object; the class keeps no fields of its own.
        /// </summary>
        private ApplicationReducer()
        {
        }

        /// <summary>
        /// ローカルIPアドレスを判定
        /// </summary>
        public static bool IsLocalIpAddress(string host)
        {
            // A null or empty host, for example a connection with no V4 address, counts as not
            // local and never reaches DNS.
            if (string.IsNullOrEmpty(host))
            {
                return false;
            }

            // The common loopback names are matched by string comparison, so they need no name
            // lookup.
            if (host == "localhost" || host == "127.0.0.1" || host == "::1")
            {
                return true;
            }

            try
            {
                // Both lookups run synchronously inside the reducer, so the dispatch that triggers
                // them waits for DNS. A host counts as local when any of its addresses is a
                // loopback address or one of the addresses this machine's own name resolves to.
                var hostAddresses = Dns.GetHostAddresses(host);
                var localAddresses = Dns.GetHostAddresses(Dns.GetHostName());

                return hostAddresses.Any(hostAddr =>
                    IPAddress.IsLoopback(hostAddr) || localAddresses.Contains(hostAddr));
            }
            catch
            {
                // Any failure in either lookup, such as a name that cannot be resolved, is
                // reported as not local.
                return false;
            }
        }

        /// <summary>
        /// シングルトン
        /// </summary>
        public static ApplicationReducer Instance { get; } = new ApplicationReducer();

        /// <summary>
        /// Reduce ApplicationState
        /// </summary>
        /// <param name="state">state</param>
        /// <param name="action">おこったアクション</param>
        /// <returns>おこった後の状態</returns>
        public ApplicationState ReduceApplicationState(ApplicationState state, IAction action)
        {

            // Closing the main window replaces the whole state with a new one whose only set value
            // is an empty SystemConnection. Every other property takes the default that
            // ApplicationState gives it.
            if (action is MainWindowClosingAction)
            {
                return new ApplicationState
                {
                    SystemConnection = new SystemConnection(),
                };
            }


            // A new object is built on every action, so any ApplicationState property not listed
            // here falls back to its default after each dispatch. A new property therefore needs
            // its own line here. Each field reducer sees only its own previous value and the
            // action, so the order of these lines does not change the result.
            return new ApplicationState
            {
                SystemConnection = ReduceSystemConnectionInfo(state, action),
                DoesExportSuccess = ReduceDoesExportSuccess(state.DoesExportSuccess, action),
                ImportConfig = ReduceImportConfig(state.ImportConfig, action),
                Message = ReduceMessage(state.Message, action),
                MenuTabSelected = ReduceMenuTabSelected(state.MenuTabSelected, action),
                IsSettingEditing = ReduceIsSettingEditing(state.IsSettingEditing, action),
                CurrentMonitoringMenuPage = ReduceMonitoringMenuPage(state.CurrentMonitoringMenuPage, action),
                IsCameraMeasurementDialogOpened = ReduceIsCameraMeasurementDialogVisible(state.IsCameraMeasurementDialogOpened, action),
                IsMeasuring = ReduceIsMeasuring(state.IsMeasuring, action),
                IsPoseDeviceInfoDialogOpened = ReduceIsPoseDeviceInfoDialogVisible(state.IsPoseDeviceInfoDialogOpened, action),
                SelectedCameraNo = ReduceSelectedCameraNo(state.SelectedCameraNo, action),
                IsDetectionVisualizationVisible = ReduceIsDetectionVisualizationVisible(state.IsDetectionVisualizationVisible, action),
                IsFpsLimited = ReduceIsFpsLimited(state.IsFpsLimited, action),
                IsSamePc = ReduceIsSamePc(state.IsSamePc, action)
            };
        }


        /// <summary>
        /// Reduce SystemConnectionInfo
        /// </summary>
        internal SystemConnection ReduceSystemConnectionInfo(ApplicationState currentState, IAction action)
        {
            // The apply button and the finished system-information load both replace the
            // connection wholesale. ReduceIsSamePc reacts to the same two actions, so the same-PC
            // flag is recomputed whenever the connection changes here.
            var current = currentState.SystemConnection;
            return action switch
            {
                SystemConnectionSettingsApplyBuutonClickedAction caption => caption.Value,
                SystemInformationLoadFinishedAction caption => caption.ConnectionSetting,
                _ => current,
            };
        }


        /// <summary>
        /// Reduce Message Info
        /// </summary>
        private Message ReduceMessage(Message state, IAction action)
        {
            // A failure or a confirmation result replaces the message. Apart from closing the
            // window, nothing here clears it, so the last message stays until another one arrives.
            return action switch
            {
                FailureDetectedAction caption => caption.Message,
                ConfirmedResultedAction caption => caption.Message,
                _ => state,
            };
        }


        /// <summary>
        /// 設定ファイルのエクスポートに成功した場合
        /// </summary>
        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceDoesExportSuccess(bool state, IAction action)
        {
            // The flag is true only between a successful file export and the next export-finished
            // action. For example, succeeded gives true and a following finished gives false.
            return action switch
            {
                ExportFileSucceededAction _ => true,
                ExportFinishedAction _ => false,
                _ => state,
            };
        }


        /// <summary>
        /// Reduce Import Config State
        /// </summary>
        /// <returns>state</returns>
        private ImportConfig ReduceImportConfig(ImportConfig state, IAction action)
        {
            ImportConfig newState;
            switch (action)
            {
                // Loaded builds the whole import from the action's payload. The five Exist flags
                // record which parts the file held, and the settings are grouped into four
                // sections. McoSettings is copied field by field into a new object, so the
                // action's McoSettings must not be null.
                case LoadConfigSucceededAction caption:
                    newState = new ImportConfig()
                    {
                        Status = ImportStatus.Loaded,

                        ExistSystemInformation = caption.DoesLoadSystemInformation,
                        ExistDeviceSetting = caption.DoesLoadDeviceSetting,
                        ExistRoleSetting = caption.DoesLoadRoleSetting,
                        ExistCaibrationSetting = caption.DoesLoadCalibrationSetting,
                        ExistStageNoTrackAreaSetting = caption.DoesLoadStageAndNoTrackAreaSetting,

                        SystemInformation = new Middlewares.SystemInformation()
                        {
                            ConnectionSetting = caption.SystemConnection,
                        },

                        DeviceSetting = new Middlewares.DeviceSetting()
                        {
                            Cameras = caption.Cameras,
                            McoCameras = caption.McoCameras,
                            OverheadCameras = caption.OverheadCameras,
                            Calibration = caption.Calibration,
                        },

                        RoleSetting = new Middlewares.RoleSetting()
                        {
                            RoleSets = caption.RoleSets,
                            VirtualCameras = caption.VirtualCameras,
                            Roles = caption.Roles,
                            McoSettings = new States.McoSettings
                            {
                                TallyLockMode = caption.McoSettings.TallyLockMode,
                                RetargetPolicy = caption.McoSettings.RetargetPolicy,
                            },
                            DisplayUnitSettings = caption.DisplayUnitSettings,
                            AdjustmentMethod = caption.AdjustmentMethod,
                        },

                        StageAndNoTrackAreaSetting = new Middlewares.StageAndNoTrackAreaSetting()
                        {
                            Stage = caption.Stage,
                            NoTrackAreas = caption.NoTrackAreas,
                        }
                    };
                    break;
                // Standby, Ready and Error keep every flag and section from the previous import
                // and change only Status, so a loaded file survives pressing import, a polling
                // stop or a failed import.
                case ImportButtonClickedAction caption:
                    newState = new ImportConfig()
                    {
                        Status = ImportStatus.Standby,
                        ExistSystemInformation = state.ExistSystemInformation,
                        ExistDeviceSetting = state.ExistDeviceSetting,
                        ExistCaibrationSetting = state.ExistCaibrationSetting,
                        ExistRoleSetting = state.ExistRoleSetting,
                        ExistStageNoTrackAreaSetting = state.ExistStageNoTrackAreaSetting,
                        SystemInformation = state.SystemInformation,
                        DeviceSetting = state.DeviceSetting,
                        RoleSetting = state.RoleSetting,
                        StageAndNoTrackAreaSetting = state.StageAndNoTrackAreaSetting,
                    };
                    break;
                case PollingStopSucceededAction _:
                    newState = new ImportConfig()
                    {
                        Status = ImportStatus.Ready,
                        ExistSystemInformation = state.ExistSystemInformation,
                        ExistDeviceSetting = state.ExistDeviceSetting,
                        ExistCaibrationSetting = state.ExistCaibrationSetting,
                        ExistRoleSetting = state.ExistRoleSetting,
                        ExistStageNoTrackAreaSetting = state.ExistStageNoTrackAreaSetting,
                        SystemInformation = state.SystemInformation,
                        DeviceSetting = state.DeviceSetting,
                        RoleSetting = state.RoleSetting,
                        StageAndNoTrackAreaSetting = state.StageAndNoTrackAreaSetting,
                    };
                    break;
                case ImportFailedAction _:
                    newState = new ImportConfig()
                    {
                        Status = ImportStatus.Error,
                        ExistSystemInformation = state.ExistSystemInformation,
                        ExistDeviceSetting = state.ExistDeviceSetting,
                        ExistCaibrationSetting = state.ExistCaibrationSetting,
                        ExistRoleSetting = state.ExistRoleSetting,
                        ExistStageNoTrackAreaSetting = state.ExistStageNoTrackAreaSetting,
                        SystemInformation = state.SystemInformation,
                        DeviceSetting = state.DeviceSetting,
                        RoleSetting = state.RoleSetting,
                        StageAndNoTrackAreaSetting = state.StageAndNoTrackAreaSetting,
                    };
                    break;
                // A completed import starts a new ImportConfig with only Status set, so the loaded
                // sections and Exist flags are not kept after Done.
                case ImportConfigSucceededAction _:
                    newState = new ImportConfig()
                    {
                        Status = ImportStatus.Done,
                    };
                    break;
                // Any other action returns the same instance, which the steps below still edit.
                default:
                    newState = state;
                    break;
            }

            // This runs after every action, not only on load. Each camera in Cameras has its main
            // and sub-device connection state set back to None, and without a calibration section
            // its Position and Orientation are cleared as well. The edits go onto the camera
            // objects the state refers to.
            if (newState.DeviceSetting?.Cameras != null)
            {
                foreach (var camera in newState.DeviceSetting.Cameras)
                {
                    if (camera.CameraConnectionInformation != null)
                    {
                        camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }

                    if (camera.SubDeviceConnectionInformation != null)
                    {
                        camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }

                    if (!newState.ExistCaibrationSetting)
                    {
                        camera.Position = null;
                        camera.Orientation = null;
                    }
                }
            }

            // Overhead cameras get the same resets as the main camera list.
            if (newState.DeviceSetting?.OverheadCameras != null)
            {
                foreach (var camera in newState.DeviceSetting.OverheadCameras)
                {
                    if (camera.CameraConnectionInformation != null)
                    {
                        camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }

                    if (camera.SubDeviceConnectionInformation != null)
                    {
                        camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }

                    if (!newState.ExistCaibrationSetting)
                    {
                        camera.Position = null;
                        camera.Orientation = null;
                    }
                }
            }

            // Example: a file loaded with DoesLoadCalibrationSetting false gives
            // ExistCaibrationSetting false. Every camera then loses Position and Orientation, and
            // Calibration becomes a new Calibration, and this repeats on each later action while
            // the flag stays false. When DeviceSetting is null nothing is touched.
            if (!newState.ExistCaibrationSetting && newState.DeviceSetting != null)
            {
                newState.DeviceSetting.Calibration = new Calibration();
            }

            return newState;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private MenuTab ReduceMenuTabSelected(MenuTab state, IAction action)
        {
            // When the action's tab equals the current one, the current value is returned, which
            // is that same tab. For this action type the result is therefore always the action's
            // SelectedTab.
            return action is not MenuTabSelectChangedAction currentAction
                ? state
                : state == currentAction.SelectedTab
                ? state
                : currentAction.SelectedTab;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsSettingEditing(bool state, IAction action)
        {
            // Same pattern as the tab: for SettingEditingChangedAction the result always equals
            // IsEditing, and any other action keeps the flag.
            return action is not SettingEditingChangedAction settingEditingState
                ? state
                : state == settingEditingState.IsEditing
                ? state
                : settingEditingState.IsEditing;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private int ReduceMonitoringMenuPage(int state, IAction action)
        {
            // The page number is taken as sent, with no range check, and stays until the next page
            // change.
            return action is not MonitoringPageChangedAction currentAction
                ? state
                : currentAction.PageNumber;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsCameraMeasurementDialogVisible(bool state, IAction action)
        {
            // The dialog flag follows only UpdateIsCameraMeasurementDialogOpenedAction; other
            // actions, including measuring updates, leave it as it is.
            return action is not UpdateIsCameraMeasurementDialogOpenedAction currentAction
                ? state
                : currentAction.IsOpened;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsMeasuring(bool state, IAction action)
        {
            // Measuring is set only by UpdateIsMeasuringAction and does not depend on whether the
            // measurement dialog is open.
            return action is not UpdateIsMeasuringAction currentAction
                ? state
                : currentAction.IsMeasuring;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsPoseDeviceInfoDialogVisible(bool state, IAction action)
        {
            // The pose device dialog flag follows its own action in the same way the measurement
            // dialog flag does.
            return action is not UpdateIsPoseDeviceInfoDialogOpenedAction currentAction
                ? state
                : currentAction.IsOpened;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsDetectionVisualizationVisible(bool state, IAction action)
        {
            // The equality branch returns the same value as IsVisible, so the action's value
            // always wins.
            return action is not UpdateIsDetectionVisualizationVisibleAction currentAction
                ? state
                : state == currentAction.IsVisible
                ? state
                : currentAction.IsVisible;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsFpsLimited(bool state, IAction action)
        {
            // The frame-rate limit is replaced by the action's value and otherwise kept.
            return action is not FpsLimitedSettingAction currentAction
                ? state
                : currentAction.IsFpsLimited;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private int? ReduceSelectedCameraNo(int? state, IAction action)
        {
            // The selected camera number is copied from the action without any check against a
            // camera list; the value is nullable.
            return action is not CameraRowSelectedActions currentAction
                ? state
                : currentAction.SelectedCameraNo;
        }

        /// <param name="state">state</param>
        /// <param name="action">action</param>
        /// <returns>current state</returns>
        private bool ReduceIsSamePc(bool state, IAction action)
        {
            // The null-conditional chain turns a missing setting, address or V4 value into null,
            // which IsLocalIpAddress reports as false. For example, a V4 of localhost gives true
            // without a lookup, and any other host is resolved through DNS. Other actions keep the
            // previous flag, so it changes only together with SystemConnection.
            return action switch
            {
                SystemConnectionSettingsApplyBuutonClickedAction setting => IsLocalIpAddress(setting.Value?.Address?.V4),
                SystemInformationLoadFinishedAction systemInfo => IsLocalIpAddress(systemInfo.ConnectionSetting?.Address?.V4),
                _ => state,
            };
        }
    }
}
