/*
 * Redux middleware that keeps the panel's settings in JSON files through IFileIO, turning
 * file-related actions into loads, saves, imports and exports. FileIOMiddleware routes each
 * dispatched action by type to a handler. At window load the four Load methods read the system,
 * device, role and stage/no-track files, and each dispatches a LoadFinished action; closing and
 * the save buttons write the current state back. Import takes two steps: a selected file is read
 * and its sections are sent on as LoadConfigSucceededAction, then ImportConfigReadyAction writes
 * the chosen sections from the state's ImportConfig to the regular files and reloads them through
 * the same Load methods. File errors are logged and, for import and export, reported in a modal
 * MessageDialog.
 */
using Prism.Ioc;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RoleSettingApp.Models.Middlewares;

/// <summary>
/// ファイル入出力を処理するミドルウェア
/// </summary>
public class FileMiddleware
{
    /// <summary>
    /// ロガー
    /// </summary>
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    private readonly IContainerRegistry _containerRegistry;
    /// <summary>
    /// All JSON reading and writing of settings, imports and exports goes through this interface;
    /// the callers below catch its IOExceptions.
    /// </summary>
    private readonly IFileIO _fileIO;
    /// <summary>
    /// Within this class it is used only to show MessageDialog for files that fail or are invalid.
    /// </summary>
    private IDialogService _dialogService;

    /// <summary>
    /// Store shared with the dispatch closure; helpers read it with ?. and fall back to defaults
    /// while it is null.
    /// </summary>
    private IStore<State> _store;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="containerRegistry"></param>
    /// <param name="fileIO"></param>
    /// <param name="dialogService"></param>
    public FileMiddleware(IContainerRegistry containerRegistry, IFileIO fileIO, IDialogService dialogService)
    {
        _containerRegistry = containerRegistry;
        _fileIO = fileIO;
        _dialogService = dialogService;
    }

    /// <summary>
    /// File IO に関する処理
    /// </summary>
    /// <param name="store"></param>
    /// <returns></returns>
    public Func<Dispatcher, Dispatcher> FileIOMiddleware(IStore<State> store)
    {
        // The store is captured by the closure. Each action is matched by type, and when one is
        // handled, its handler decides whether it goes on to next. Handlers that return the action
        // without calling next stop it here, so later middleware and reducers never receive it.
        return next => action =>
        {
            // _store is refreshed on every dispatch so that helpers with no store parameter, such
            // as RestoreRegisteredMcoSettings and the action overload of SaveRoleSetting, can read
            // the current state. It stays null until the first action passes through.
            _store = store;
            // Cases are tried top to bottom on the runtime type. IWindowClosingAction is an
            // interface, so any action that implements it is treated as a close.
            switch (action)
            {
                case MainWindowLoadedAction _:
                    return MainWindowLoadedActionProc(next, action);

                case IWindowClosingAction _:
                    return IWindowClosingActionProc(store, next, action);

                case AfterSystemConnectionSettingsApplyBuutonClickedAction _:
                    return AfterSystemConnectionSettingsApplyBuutonClickedActionProc(store, next, action);

                // The device camera and overhead camera saves write the device file and return the
                // action without calling next, so both actions end in this middleware.
                case AfterDeviceCameraSettingSaveButtonClickedAction _:
                    return AfterDeviceCameraSettingSaveButtonClickedActionProc(store, action);

                case AfterOverheadCameraSettingSaveButtonClickedAction _:
                    return AfterOverheadCameraSettingSaveButtonClickedActionProc(store, action);

                // Export, file selection and import-ready also return here without calling next.
                // ImportSetting forwards the import-ready action itself only once every chosen
                // save and reload has succeeded.
                case ExportButtonClickedAction ebc:
                    return ExportButtonClickedActionProc(store, next, action, ebc);

                case ImportFileSelectedAction ifs:
                    return ImportFileSelectedActionProc(next, action, ifs);

                case ImportConfigReadyAction icr:
                    return ImportConfigReadyActionProc(store, next, action, icr);

                case RoleSetSettingSaveRequestedAction rsssr:
                    return RoleSetSettingSaveRequestedActionProc(next, action, rsssr);

                case UpdateSystemTallyLockModeRequestedAction umstrlm:
                    return UpdateMcoSettingsTallyLockModeRequestedActionProc(store, next, action, umstrlm);

                case UpdateMcoSettingsRetargetPolicyRequestedAction urp:
                    return UpdateMcoSettingsRetargetPolicyRequestedActionProc(store, next, action, urp);

                default:
                    break;
            }

            // Any action type not listed above passes through unchanged.
            return next(action);
        };
    }

    /// <summary>
    /// システム情報ロード
    /// </summary>
    /// <param name="next"></param>
    public void LoadSystemInformation(Dispatcher next)
    {
        // A null result is treated as having no saved settings. Both branches still dispatch
        // SystemInformationLoadFinishedAction, so the state always receives a connection setting
        // at startup.
        var systemInformation = _fileIO.LoadSystemInformationFromJson();
        if (systemInformation != null)
        {
            // When the file has no ConnectionSetting, Address becomes null and the port falls back
            // to 50080.
            next(new SystemInformationLoadFinishedAction
            {
                ConnectionSetting = new SystemConnection
                {
                    Address = systemInformation.ConnectionSetting?.Address,
                    PortNo = systemInformation.ConnectionSetting?.PortNo ?? 50080
                }
            });
        }
        else
        {
            // Without a file, the connection setting is whatever the SystemConnection constructor
            // leaves.
            next(new SystemInformationLoadFinishedAction
            {
                ConnectionSetting = new SystemConnection()
            });
        }
    }

    /// <summary>
    /// デバイス設定情報ロード
    /// </summary>
    /// <param name="next"></param>
    /// <param name="doesImportCalibrationSetting"></param>
    public void LoadDeviceSetting(Dispatcher next, bool doesImportCalibrationSetting)
    {
        // The calibration flag goes both to the file reader and to the restore helpers. When it is
        // false, CreateCamera gives each camera fresh Position and Orientation objects instead of
        // the saved ones.
        var deviceSetting = _fileIO.LoadDeviceSettingFromJson(doesImportCalibrationSetting);
        if (deviceSetting != null)
        {
            // Each camera list is rebuilt into new Camera and McoCamera objects. A missing
            // calibration becomes a new Calibration, so the action never carries null for it.
            next(new DeviceSettingLoadFinishedAction
            {
                CameraList = RestoreRegisteredCameraList(deviceSetting, doesImportCalibrationSetting),
                McoCameraList = RestoreRegisteredMcoCameraList(deviceSetting),
                OverheadCameraList = RestoreRegisteredOverheadCameraList(deviceSetting, doesImportCalibrationSetting),
                Calibration = deviceSetting.Calibration ?? new Calibration()
            });
        }
        else
        {
            // With nothing loaded, the action still carries empty lists and a new Calibration, so
            // none of its members is null.
            next(new DeviceSettingLoadFinishedAction
            {
                CameraList = new List<Camera>(),
                McoCameraList = new List<McoCamera>(),
                OverheadCameraList = new List<Camera>(),
                Calibration = new Calibration()
            });
        }
    }

    /// <summary>
    /// Role設定情報ロード
    /// </summary>
    /// <param name="next"></param>
    public void LoadRoleSetting(Dispatcher next)
    {
        // As with the other loaders, a null result dispatches empty defaults rather than skipping
        // the action.
        var roleSetting = _fileIO.LoadRoleSettingFromJson();
        if (roleSetting != null)
        {
            // Each part goes through its own Restore helper. These copy only selected fields, cut
            // names to their maximum length and put in defaults for missing sections.
            next(new RoleSettingLoadFinishedAction
            {
                RoleSetList = RestoreRegisteredRoleSetList(roleSetting),
                VirtualCameraList = RestoreRegisteredVirtualCameraList(roleSetting),
                RoleList = RestoreRegisteredRoleList(roleSetting),
                McoSettings = RestoreRegisteredMcoSettings(roleSetting),
                AdjustmentMethods = RestoreRegistereAdjustmentMethod(roleSetting),
                DisplayUnitSettings = RestoreRegisteredDisplayUnit(roleSetting)
            });
        }
        else
        {
            next(new RoleSettingLoadFinishedAction
            {
                RoleSetList = new List<RoleSet>(),
                VirtualCameraList = new List<VirtualCamera>(),
                RoleList = new List<Role>(),
                McoSettings = new McoSettings(),
                AdjustmentMethods = new AdjustmentMethod(),
                DisplayUnitSettings = new DisplayUnitSettings()
            });
        }
    }

    /// <summary>
    /// Stage、NotrackAreas設定情報ロード
    /// </summary>
    /// <param name="next"></param>
    public void LoadStageAndNoTrackAreaSetting(Dispatcher next)
    {
        // As in the other loaders, no file still dispatches the finished action with defaults.
        var stageAndNoTrackAreaSetting = _fileIO.LoadStageAndNoTrackAreaSettingFromJson();
        if (stageAndNoTrackAreaSetting != null)
        {
            // Stage falls back to a new Stage, but NoTrackAreas is passed on exactly as read. It
            // can therefore be null when the file has a stage but no area list; only the no-file
            // branch supplies an empty list.
            next(new StageAndNoTrackAreaSettingLoadFinishedAction
            {
                Stage = stageAndNoTrackAreaSetting.Stage ?? new Stage(),
                NoTrackAreas = stageAndNoTrackAreaSetting.NoTrackAreas
            });
        }
        else
        {
            next(new StageAndNoTrackAreaSettingLoadFinishedAction
            {
                Stage = new Stage(),
                NoTrackAreas = new List<NoTrackArea>()
            });
        }
    }

    /// <summary>
    /// MainWindow Loaded action 処理
    /// </summary>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IAction MainWindowLoadedActionProc(Dispatcher next, IAction action)
    {
        // Runs the four loads in this fixed order. Each dispatches its finished action through
        // next before MainWindowLoadedAction itself is forwarded, so the state already holds the
        // loaded settings when the loaded action arrives.
        LoadSystemInformation(next);
        LoadDeviceSetting(next, true);
        LoadRoleSetting(next);
        LoadStageAndNoTrackAreaSetting(next);
        return next(action);
    }

    /// <summary>
    /// Window Closing action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IAction IWindowClosingActionProc(IStore<State> store, Dispatcher next, IAction action)
    {
        // Writes all four settings files from the current state before the closing action
        // continues. Each save catches only IOException and logs it, so one failed write stops
        // neither the others nor the close.
        SaveSystemInformation(store);
        SaveDeviceSetting(store);
        SaveRoleSetting(store);
        SaveStageAndNoTrackAreaSetting(store);
        return next(action);
    }

    /// <summary>
    /// 接続設定 適用 action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IAction AfterSystemConnectionSettingsApplyBuutonClickedActionProc(IStore<State> store, Dispatcher next, IAction action)
    {
        // Applying connection settings rewrites only the system file; the action then continues to
        // next.
        SaveSystemInformation(store);
        return next(action);
    }

    /// <summary>
    /// DeviceSetting CameraSetting 画面でSaveボタンクリック action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IAction AfterDeviceCameraSettingSaveButtonClickedActionProc(IStore<State> store, IAction action)
    {
        SaveDeviceSetting(store);
        return action;
    }

    /// <summary>
    /// DeviceSetting OverheadCameraSetting 画面でSaveボタンクリック action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IAction AfterOverheadCameraSettingSaveButtonClickedActionProc(IStore<State> store, IAction action)
    {
        SaveDeviceSetting(store);
        return action;
    }

    /// <summary>
    /// Export ボタンクリック action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <param name="ebc"></param>
    /// <returns></returns>
    private IAction ExportButtonClickedActionProc(IStore<State> store, Dispatcher next, IAction action, ExportButtonClickedAction ebc)
    {
        // ExportSetting reports success by dispatching ExportFileSucceededAction through next, and
        // shows a dialog on failure.
        ExportSetting(store, ebc, next);
        return action;
    }

    /// <summary>
    /// Import ファイルダイアログの選択 action 処理
    /// </summary>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <param name="ifs"></param>
    /// <returns></returns>
    private IAction ImportFileSelectedActionProc(Dispatcher next, IAction action, ImportFileSelectedAction ifs)
    {
        // LoadSelectedSettingFile dispatches LoadConfigSucceededAction on success or shows an
        // error dialog; nothing is applied to the settings files at this step.
        LoadSelectedSettingFile(ifs, next);
        return action;
    }

    /// <summary>
    /// Import Config 読み込み完了 action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <param name="icr"></param>
    /// <returns></returns>
    private IAction ImportConfigReadyActionProc(IStore<State> store, Dispatcher next, IAction action, ImportConfigReadyAction icr)
    {
        // On success the import-ready action is forwarded from inside ImportSetting. After a
        // caught IOException it is not forwarded.
        ImportSetting(store, icr, next);
        return action;
    }

    /// <summary>
    /// 役割設定保存リクエスト action 処理
    /// </summary>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <param name="rsssr"></param>
    /// <returns></returns>
    private IAction RoleSetSettingSaveRequestedActionProc(Dispatcher next, IAction action, RoleSetSettingSaveRequestedAction rsssr)
    {
        // The role lists come from the action itself, while the MCO parts are read from the
        // current state through _store.
        SaveRoleSetting(rsssr);
        return next(action);
    }

    /// <summary>
    /// MCOSetting TallyLockMode 保存リクエスト action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <param name="umstrlm"></param>
    /// <returns></returns>
    private IAction UpdateMcoSettingsTallyLockModeRequestedActionProc(IStore<State> store, Dispatcher next, IAction action, UpdateSystemTallyLockModeRequestedAction umstrlm)
    {
        // Builds the complete role file from the current state, taking the lists from the
        // role-set, virtual-camera and role setting states. Only TallyLockMode is replaced with
        // the requested value. The file is written here, and the action then goes on to next.
        var state = store.GetState();
        var roleSetting = new RoleSetting
        {
            RoleSets = state.RoleSetSettingState.RoleSetList,
            VirtualCameras = state.VirtualCameraSettingState.VirtualCameraList,
            Roles = state.RoleSettingState.RoleList,
            AdjustmentMethod = new AdjustmentMethod { CompositionAdjustment = _store?.GetState().McoState.AdjustmentMethod?.CompositionAdjustment ?? default },
            McoSettings = new McoSettings
            {
                TallyLock = state.McoState.Settings.TallyLock,
                TallyLockMode = umstrlm.TallyLockMode,
                RetargetPolicy = state.McoState.Settings.RetargetPolicy
            },
            DisplayUnitSettings = state.McoState.DisplayUnitSettings
        };
        SaveRoleSetting(roleSetting);
        return next(action);
    }

    /// <summary>
    /// MCOSetting RetargetPolicy 保存リクエスト action 処理
    /// </summary>
    /// <param name="store"></param>
    /// <param name="next"></param>
    /// <param name="action"></param>
    /// <param name="urp"></param>
    /// <returns></returns>
    private IAction UpdateMcoSettingsRetargetPolicyRequestedActionProc(IStore<State> store, Dispatcher next, IAction action, UpdateMcoSettingsRetargetPolicyRequestedAction urp)
    {
        // Like the tally-lock handler, writes a full role file built from the current state. The
        // requested ModifyPolicy takes the place of RetargetPolicy, while TallyLockMode keeps its
        // state value.
        var state = store.GetState();
        SaveRoleSetting(new RoleSetting
        {
            RoleSets = state.RoleSetSettingState.RoleSetList,
            VirtualCameras = state.VirtualCameraSettingState.VirtualCameraList,
            Roles = state.RoleSettingState.RoleList,
            McoSettings = new McoSettings
            {
                TallyLock = state.McoState.Settings.TallyLock,
                TallyLockMode = state.McoState.Settings.TallyLockMode,
                RetargetPolicy = urp.ModifyPolicy
            },
            DisplayUnitSettings = state.McoState.DisplayUnitSettings
        });
        return next(action);
    }

    #region LoadSetting

    /// <summary>
    /// ロードしたカメラ情報を作成
    /// </summary>
    /// <param name="camera"></param>
    /// <param name="doesImportCalibrationSetting"></param>
    /// <returns></returns>
    private Camera CreateCamera(Camera camera, bool doesImportCalibrationSetting)
    {
        // Builds a new Camera from a loaded one. Position and Orientation keep the saved values
        // only when calibration is imported; otherwise they become new default objects.
        var result = new Camera
        {
            Id = camera.Id,
            DeviceType = camera.DeviceType,
            CameraConnectionInformation = camera.CameraConnectionInformation,
            SubDeviceConnectionInformation = camera.SubDeviceConnectionInformation,
            Position = doesImportCalibrationSetting ? camera.Position : new Position(),
            Orientation = doesImportCalibrationSetting ? camera.Orientation : new Orientation(),
            VirtualCameraId = camera.VirtualCameraId
        };
        // Saved connection states are reset to None, so a restored camera never starts out marked
        // with a state from the previous session.
        if (result.CameraConnectionInformation != null)
        {
            result.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
        }
        if (result.SubDeviceConnectionInformation != null)
        {
            result.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
        }
        return result;
    }

    /// <summary>
    /// ロードしたカメラ情報を作成
    /// </summary>
    /// <param name="camera"></param>
    /// <returns></returns>
    private McoCamera CreateMcoCamera(McoCamera camera)
    {
        // Only Id and AutoControl are carried over from a stored MCO camera; every other field
        // takes the McoCamera default.
        return new McoCamera
        {
            Id = camera.Id,
            AutoControl = camera.AutoControl
        };
    }

    /// <summary>
    /// ロードしたカメラ情報の復元
    /// </summary>
    /// <param name="deviceSetting"></param>
    /// <param name="doesImportCalibrationSetting"></param>
    /// <returns></returns>
    private List<Camera> RestoreRegisteredCameraList(DeviceSetting deviceSetting, bool doesImportCalibrationSetting)
    {
        // A missing Cameras list becomes an empty list rather than null; the MCO and overhead
        // lists below follow the same pattern.
        if (deviceSetting.Cameras != null)
        {
            // ToList runs the query at once, so CreateCamera has been applied to every camera
            // before the action is built.
            var registeredCameras = from c in deviceSetting.Cameras
                                    select CreateCamera(c, doesImportCalibrationSetting);
            return registeredCameras.ToList();
        }
        else
        {
            return new List<Camera>();
        }
    }

    /// <summary>
    /// ロードしたカメラ情報の復元
    /// </summary>
    /// <param name="deviceSetting"></param>
    /// <returns></returns>
    private List<McoCamera> RestoreRegisteredMcoCameraList(DeviceSetting deviceSetting)
    {
        // MCO cameras go through CreateMcoCamera, which does not depend on the calibration flag.
        if (deviceSetting.McoCameras != null)
        {
            var registeredMcoCameras = from c in deviceSetting.McoCameras
                                       select CreateMcoCamera(c);
            return registeredMcoCameras.ToList();
        }
        else
        {
            return new List<McoCamera>();
        }
    }

    /// <summary>
    /// ロードしたマウントオーバーヘッドカメラ情報の作成
    /// </summary>
    /// <param name="deviceSetting"></param>
    /// <param name="doesImportCalibrationSetting"></param>
    /// <returns></returns>
    private List<Camera> RestoreRegisteredOverheadCameraList(DeviceSetting deviceSetting, bool doesImportCalibrationSetting)
    {
        // Overhead cameras follow the same CreateCamera rules as the regular cameras, including
        // the calibration flag.
        if (deviceSetting.OverheadCameras != null)
        {
            var registeredCameras = from c in deviceSetting.OverheadCameras
                                    select CreateCamera(c, doesImportCalibrationSetting);
            return registeredCameras.ToList();
        }
        else
        {
            return new List<Camera>();
        }
    }

    /// <summary>
    /// ロードした役割セット情報の復元
    /// </summary>
    /// <param name="roleSetting"></param>
    /// <returns></returns>
    private List<RoleSet> RestoreRegisteredRoleSetList(RoleSetting roleSetting)
    {
        // Each role set is rebuilt with new RoleGroup objects, while RelationshipsDiagram is
        // passed over as read.
        if (roleSetting.RoleSets != null)
        {
            var roleSets = from rs in roleSetting.RoleSets
                           select new RoleSet
                           {
                               Id = rs.Id,
                               Name = rs.Name,
                               RoleDiagram =
                                (from rd in rs.RoleDiagram
                                select new RoleGroup
                                {
                                    // A null Follower list becomes an empty list, and a present
                                    // one is copied into a new List<int>. The restored group
                                    // therefore never shares its list with the loaded data.
                                    Leader = rd.Leader,
                                    Follower = rd.Follower is null ? new List<int>() : new List<int>(rd.Follower)
                                }).ToList()
                               ,
                               RelationshipsDiagram = rs.RelationshipsDiagram
                           };
            return roleSets.ToList();
        }
        else
        {
            return new List<RoleSet>();
        }
    }

    /// <summary>
    /// ロードした VirtualCamera情報の復元
    /// </summary>
    /// <param name="roleSetting"></param>
    /// <returns></returns>
    private List<VirtualCamera> RestoreRegisteredVirtualCameraList(RoleSetting roleSetting)
    {
        if (roleSetting.VirtualCameras != null)
        {
            // Virtual camera names are cut to VirtualCamera.MaxCameraNameLength. A null name stays
            // null here, whereas a null role name becomes an empty string.
            var virtualCameras = from c in roleSetting.VirtualCameras
                                 select new VirtualCamera
                                 {
                                     Id = c.Id,
                                     CameraName = c.CameraName is null ? c.CameraName : DeleteExceededStringLimit(c.CameraName, VirtualCamera.MaxCameraNameLength)
                                 };
            return virtualCameras.ToList();
        }
        else
        {
            return new List<VirtualCamera>();
        }
    }

    /// <summary>
    /// ロードした役割情報の復元
    /// </summary>
    /// <param name="roleSetting"></param>
    /// <returns></returns>
    private List<Role> RestoreRegisteredRoleList(RoleSetting roleSetting)
    {
        if (roleSetting.Roles != null)
        {
            var roles = from r in roleSetting.Roles
                        select new Role
                        {
                            // Role names pass through DeleteExceededStringLimit: a null name
                            // becomes an empty string and a longer one is cut to
                            // Role.MaxNameLength. Post, Free, Fix and Follower are carried over
                            // unchanged.
                            Id = r.Id,
                            Name = DeleteExceededStringLimit(r.Name, Role.MaxNameLength),
                            Post = r.Post,
                            Free = r.Free,
                            Fix = r.Fix,
                            Follower = r.Follower
                        };
            return roles.ToList();
        }
        else
        {
            return new List<Role>();
        }
    }

    /// <summary>
    /// ロードしたMcoSettings情報の復元
    /// </summary>
    /// <param name="roleSetting"></param>
    /// <returns></returns>
    private McoSettings RestoreRegisteredMcoSettings(RoleSetting roleSetting)
    {
        // TallyLock is not taken from the file. It comes from the current state, or OnOff value 0
        // when _store is null. Only TallyLockMode and RetargetPolicy are read from the saved
        // settings.
        if (roleSetting.McoSettings != null)
        {
            var mcoSettings = new McoSettings();
            mcoSettings.TallyLock = (OnOff)(_store?.GetState().McoState.Settings.TallyLock ?? 0);
            mcoSettings.TallyLockMode = roleSetting.McoSettings.TallyLockMode;
            mcoSettings.RetargetPolicy = roleSetting.McoSettings.RetargetPolicy;
            return mcoSettings;
        }
        else
        {
            return new McoSettings();
        }
    }

    /// <summary>
    /// ロードした調整方法情報の復元
    /// </summary>
    /// <param name="roleSetting"></param>
    /// <returns></returns>
    private AdjustmentMethod RestoreRegistereAdjustmentMethod(RoleSetting roleSetting)
    {
        // A present AdjustmentMethod is rebuilt with only CompositionAdjustment; a missing one
        // becomes a new default.
        if (roleSetting.AdjustmentMethod is not null)
        {
            return new AdjustmentMethod()
            {
                CompositionAdjustment = roleSetting.AdjustmentMethod.CompositionAdjustment
            };
        }
        else
        {
            return new AdjustmentMethod();
        }
    }

    /// <summary>
    /// ロードした表示単位情報の復元
    /// </summary>
    /// <param name="roleSetting"></param>
    /// <returns></returns>
    private DisplayUnitSettings RestoreRegisteredDisplayUnit(RoleSetting roleSetting)
    {
        // Only DisplayUnit is copied; a missing section becomes a new DisplayUnitSettings.
        if (roleSetting.DisplayUnitSettings != null)
        {
            return new DisplayUnitSettings
            {
                DisplayUnit = roleSetting.DisplayUnitSettings.DisplayUnit
            };
        }
        else
        {
            return new DisplayUnitSettings();
        }
    }

    #endregion LoadSetting

    #region SaveSetting

    /// <summary>
    /// SystemInformation 保存
    /// </summary>
    /// <param name="store"></param>
    private void SaveSystemInformation(IStore<State> store)
    {
        try
        {
            // Builds a throwaway ExportButtonClickedAction with only DoesSaveSystemInformation
            // set, so that CreateSystemInformation, which checks that flag, fills in the
            // connection setting. Without the flag it would return an empty SystemInformation.
            var action = new ExportButtonClickedAction
            {
                DoesSaveSystemInformation = true
            };
            _fileIO.SaveSystemInformationToJson(CreateSystemInformation(store, action));
        }
        catch (System.IO.IOException e)
        {
            // Only IOException is caught. The error is logged, and no dialog is shown for this
            // automatic save.
            Logger.Error(e, "SaveSystemInformationToJson() failed.");
        }
    }

    /// <summary>
    /// DeviceSetting 保存
    /// </summary>
    /// <param name="store"></param>
    private void SaveDeviceSetting(IStore<State> store)
    {
        // The parts come from three state slices: cameras and overhead cameras from DeviceState,
        // MCO cameras from McoState, and calibration from CalibrationSettingState.
        var deviceSetting = new DeviceSetting();
        deviceSetting.Cameras = store.GetState().DeviceState.Cameras;
        deviceSetting.McoCameras = store.GetState().McoState.Cameras;
        deviceSetting.OverheadCameras = store.GetState().DeviceState.OverheadCameras;
        deviceSetting.Calibration = store.GetState().CalibrationSettingState.Calibration;
        try
        {
            // The calibration flag is always true for this save, whereas the import path passes
            // the user's choice.
            _fileIO.SaveDeviceSettingToJson(deviceSetting, doesImportCalibrationSetting: true);
        }
        catch (System.IO.IOException e)
        {
            Logger.Error(e, "SaveDeviceSettingToJson() failed.");
        }
    }

    /// <summary>
    /// RoleSetting 保存
    /// </summary>
    /// <param name="action"></param>
    private void SaveRoleSetting(RoleSetSettingSaveRequestedAction action)
    {
        // The lists come from the action. Each MCO value has its own fallback for a null _store:
        // CompositionAdjustment default, OnOff value 0 for TallyLock,
        // SystemTallyLockModeDefaults.DefaultValue, a new RetargetPolicy and a new
        // DisplayUnitSettings.
        var roleSetting = new RoleSetting
        {
            Roles = action.RoleList,
            RoleSets = action.RoleSetList,
            VirtualCameras = action.VirtualCameraList,
            AdjustmentMethod = new AdjustmentMethod { CompositionAdjustment = _store?.GetState().McoState.AdjustmentMethod?.CompositionAdjustment ?? default },
            McoSettings = new McoSettings
            {
                TallyLock = (OnOff)(_store?.GetState().McoState.Settings.TallyLock ?? 0),
                TallyLockMode = _store?.GetState().McoState.Settings.TallyLockMode ?? SystemTallyLockModeDefaults.DefaultValue,
                RetargetPolicy = _store?.GetState().McoState.Settings.RetargetPolicy ?? new RetargetPolicy()
            },
            DisplayUnitSettings = _store?.GetState().McoState.DisplayUnitSettings ?? new DisplayUnitSettings()
        };
        // Hands off to the RoleSetting overload, which writes the file and logs an IOException.
        SaveRoleSetting(roleSetting);
    }

    /// <summary>
    /// RoleSetting 保存
    /// </summary>
    /// <param name="roleSetting"></param>
    private void SaveRoleSetting(RoleSetting roleSetting)
    {
        try
        {
            _fileIO.SaveRoleSettingToJson(roleSetting);
        }
        catch (System.IO.IOException e)
        {
            Logger.Error(e, "SaveRoleSettingToJson() failed.");
        }
    }

    /// <summary>
    /// RoleSetting 保存
    /// </summary>
    /// <param name="store"></param>
    private void SaveRoleSetting(IStore<State> store)
    {
        // Unlike the action overload, every part here, lists included, is assigned directly from
        // McoState without being rebuilt.
        var state = store.GetState().McoState;
        var roleSetting = new RoleSetting();
        roleSetting.RoleSets = state.RoleSets;
        roleSetting.VirtualCameras = state.VirtualCameras;
        roleSetting.Roles = state.Roles;
        roleSetting.McoSettings = state.Settings;
        roleSetting.AdjustmentMethod = state.AdjustmentMethod;
        roleSetting.DisplayUnitSettings = state.DisplayUnitSettings;
        try
        {
            _fileIO.SaveRoleSettingToJson(roleSetting);
        }
        catch (System.IO.IOException e)
        {
            Logger.Error(e, "SaveRoleSettingToJson() failed.");
        }
    }

    /// <summary>
    /// StageAndNoTrackArea 保存
    /// </summary>
    /// <param name="store"></param>
    private void SaveStageAndNoTrackAreaSetting(IStore<State> store)
    {
        // Stage and NoTrackAreas are taken from CalibrationSettingState, the same slice that holds
        // the calibration.
        var state = store.GetState().CalibrationSettingState;
        var stageAndNoTrackAreaSetting = new StageAndNoTrackAreaSetting
        {
            Stage = state.Stage,
            NoTrackAreas = state.NoTrackAreas
        };
        try
        {
            _fileIO.SaveStageAndNoTrackAreaSettingToJson(stageAndNoTrackAreaSetting);
        }
        catch (System.IO.IOException e)
        {
            Logger.Error(e, "SaveCalibrationSettingToJson() failed.");
        }
    }

    #endregion SaveSetting

    #region ExportImport

    /// <summary>
    /// 設定ファイル 書き出し
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <param name="next"></param>
    private void ExportSetting(IStore<State> store, ExportButtonClickedAction action, Dispatcher next)
    {
        try
        {
            // The Exist flags record which sections the file holds. Sections left out are written
            // as empty objects rather than omitted. Calibration has its own flag but travels
            // inside DeviceSetting, and CreateDeviceSetting includes it only when
            // DoesExportCalibrationSetting is set.
            _fileIO.ExportConfigToJson(action.FilePath, new ImportExportConfig()
            {
                ExistSystemInformation = action.DoesSaveSystemInformation,
                ExistDeviceSetting = action.DoesSaveDeviceSetting,
                ExistRoleSetting = action.DoesSaveRoleSetting,
                ExistCaibrationSetting = action.DoesExportCalibrationSetting,
                ExistStageNoTrackAreaSetting = action.DoesSaveStageAndNoTrackAreaSetting,
                SystemInformation = action.DoesSaveSystemInformation ? CreateSystemInformation(store, action) : new SystemInformation(),
                DeviceSetting = action.DoesSaveDeviceSetting ? CreateDeviceSetting(store, action) : new DeviceSetting(),
                RoleSetting = action.DoesSaveRoleSetting ? CreateRoleSetting(store, action) : new RoleSetting(),
                StageAndNoTrackAreaSetting = action.DoesSaveStageAndNoTrackAreaSetting ? CreateStageAndNoTrackAreaSetting(store, action) : new StageAndNoTrackAreaSetting()
            });
            // Success is dispatched only after ExportConfigToJson returns without throwing.
            next(new ExportFileSucceededAction());
        }
        catch (System.IO.IOException e)
        {
            // IOException and UnauthorizedAccessException both lead to the same save-failed
            // dialog; other exception types are not caught here.
            Logger.Error(e, $"ExportConfigToJson() failed. ({action.FilePath})");
            DispatchOnFailureActionForSaveFileFailed(next);
        }
        catch (UnauthorizedAccessException ex)
        {
            Logger.Error(ex, $"Unauthorized access : ExportConfigToJson() failed. ({action.FilePath})");
            DispatchOnFailureActionForSaveFileFailed(next);
        }
    }

    /// <summary>
    /// 設定ファイル 読み込み
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <param name="next"></param>
    private void ImportSetting(IStore<State> store, ImportConfigReadyAction action, Dispatcher next)
    {
        try
        {
            // All chosen sections are first written from ApplicationState.ImportConfig to the
            // regular settings files, and only then read back. An IOException in any write skips
            // every reload and the forwarding of the action; files written before it remain
            // written.
            if (action.DoesImportSystemInformation) { _fileIO.SaveSystemInformationToJson(store.GetState().ApplicationState.ImportConfig.SystemInformation); }
            if (action.DoesImportDeviceSetting) { _fileIO.SaveDeviceSettingToJson(store.GetState().ApplicationState.ImportConfig.DeviceSetting, action.DoesImportCalibrationSetting); }
            if (action.DoesImportRoleSetting) { _fileIO.SaveRoleSettingToJson(store.GetState().ApplicationState.ImportConfig.RoleSetting); }
            if (action.DoesImportStageAndNoTrackAreaSetting) { _fileIO.SaveStageAndNoTrackAreaSettingToJson(store.GetState().ApplicationState.ImportConfig.StageAndNoTrackAreaSetting); }

            // Reloading through the Load methods puts the imported data through the same restore
            // rules as at startup (names cut, connection states reset, calibration flag). It also
            // dispatches the usual finished action for each section.
            if (action.DoesImportSystemInformation) { LoadSystemInformation(next); }
            if (action.DoesImportDeviceSetting) { LoadDeviceSetting(next, action.DoesImportCalibrationSetting); }
            if (action.DoesImportRoleSetting) { LoadRoleSetting(next); }
            if (action.DoesImportStageAndNoTrackAreaSetting) { LoadStageAndNoTrackAreaSetting(next); }

            // The import-ready action continues only after every chosen write and reload has
            // finished.
            next(action);
        }
        catch (System.IO.IOException e)
        {
            // Only IOException is caught here. The load-failed dialog is shown, and
            // ImportFailedAction follows after OK.
            Logger.Error(e, "Saving json file process failed.");
            DispatchOnFailureActionForLoadFileFailed(next);
        }
    }

    /// <summary>
    /// ファイルから読み込んだ設定をstateに投げる
    /// </summary>
    /// <param name="action"></param>
    /// <param name="next"></param>
    private void LoadSelectedSettingFile(ImportFileSelectedAction action, Dispatcher next)
    {
        try
        {
            // Reads the whole selected file into an ImportExportConfig. Its sections are not
            // applied here, only handed on in LoadConfigSucceededAction.
            var config = _fileIO.LoadImportFileFromJson(action.SelectedFilePath);
            // A null config counts as a read failure and shows the same dialog as an IOException.
            if (config is null)
            {
                DispatchOnFailureActionForLoadFileFailed(next);
            }
            else if (config.ExistSystemInformation || config.ExistDeviceSetting || config.ExistRoleSetting || config.ExistStageNoTrackAreaSetting)
            {
                // A file is accepted when at least one of the system, device, role or stage flags
                // is set; ExistCaibrationSetting alone does not qualify. Every missing section or
                // list is replaced with an empty default, so the action carries no nulls for them.
                var loaded = new LoadConfigSucceededAction
                {
                    DoesLoadSystemInformation = config.ExistSystemInformation,
                    DoesLoadDeviceSetting = config.ExistDeviceSetting,
                    DoesLoadCalibrationSetting = config.ExistCaibrationSetting,
                    DoesLoadRoleSetting = config.ExistRoleSetting,
                    DoesLoadStageAndNoTrackAreaSetting = config.ExistStageNoTrackAreaSetting,
                    SystemConnection = config.SystemInformation?.ConnectionSetting ?? new SystemConnection(),
                    Cameras = config.DeviceSetting?.Cameras ?? new List<Camera>(),
                    McoCameras = config.DeviceSetting?.McoCameras ?? new List<McoCamera>(),
                    OverheadCameras = config.DeviceSetting?.OverheadCameras ?? new List<Camera>(),
                    Calibration = config.DeviceSetting?.Calibration ?? new Calibration(),
                    RoleSets = config.RoleSetting?.RoleSets ?? new List<RoleSet>(),
                    VirtualCameras = config.RoleSetting?.VirtualCameras ?? new List<VirtualCamera>(),
                    Roles = config.RoleSetting?.Roles ?? new List<Role>(),
                    AdjustmentMethod = config.RoleSetting?.AdjustmentMethod ?? new AdjustmentMethod(),
                    Stage = config.StageAndNoTrackAreaSetting?.Stage ?? new Stage(),
                    NoTrackAreas = config.StageAndNoTrackAreaSetting?.NoTrackAreas ?? new List<NoTrackArea>(),
                    McoSettings = config.RoleSetting?.McoSettings ?? new McoSettings(),
                    DisplayUnitSettings = config.RoleSetting?.DisplayUnitSettings ?? new DisplayUnitSettings()
                };

                // The loaded camera lists are changed in place: connection states go to None, and
                // when the file has no calibration, Position and Orientation are set to null. The
                // overhead loop below applies the same rules.
                if (loaded.Cameras != null)
                {
                    foreach (var camera in loaded.Cameras)
                    {
                        if (camera.CameraConnectionInformation != null)
                        {
                            camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                        }
                        if (camera.SubDeviceConnectionInformation != null)
                        {
                            camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                        }
                        // Here a missing calibration means null Position and Orientation, unlike
                        // CreateCamera, which gives new default objects.
                        if (!config.ExistCaibrationSetting)
                        {
                            camera.Position = null;
                            camera.Orientation = null;
                        }
                    }
                }
                if (loaded.OverheadCameras != null)
                {
                    foreach (var camera in loaded.OverheadCameras)
                    {
                        if (camera.CameraConnectionInformation != null)
                        {
                            camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                        }
                        if (camera.SubDeviceConnectionInformation != null)
                        {
                            camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                        }
                        if (!config.ExistCaibrationSetting)
                        {
                            camera.Position = null;
                            camera.Orientation = null;
                        }
                    }
                }

                // LoadConfigSucceededAction carries the flags and sections; which of them are
                // later applied is decided by the following ImportConfigReadyAction.
                next(loaded);
            }
            else
            {
                // A file that can be read but has none of the four section flags set is reported
                // with the same message as a read failure.
                DispatchOnFailureActionForLoadInvalidFile(next);
            }
        }
        catch (System.IO.IOException e)
        {
            Logger.Error(e, $"LoadImportFileFromJson() failed. ({action.SelectedFilePath})");
            DispatchOnFailureActionForLoadFileFailed(next);
        }
    }

    /// <summary>
    /// 設定ファイル 保存失敗時のダイアログを表示
    /// </summary>
    /// <param name="next"></param>
    private void DispatchOnFailureActionForSaveFileFailed(Dispatcher next)
    {
        // Dispatcher.Invoke runs the dialog on the WPF UI thread and blocks the caller until it
        // finishes, so the dialog appears even when the action was dispatched from another thread.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // The callback is empty, so no action follows a save failure.
            _dialogService.ShowDialog("MessageDialog", new DialogParameters
            {
                { "message", Resources.err_failedSaveFile },
                { "message-type", MessageType.Error },
                { "button-type", MessageButtonType.Ok}
            }, (dr) => { });
        });
    }

    /// <summary>
    /// 設定ファイル 読み込み失敗時のアクションをdispatch
    /// </summary>
    /// <param name="next"></param>
    private void DispatchOnFailureActionForLoadFileFailed(Dispatcher next)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            _dialogService.ShowDialog("MessageDialog", new DialogParameters
            {
                { "message", Resources.err_failedLoadFile },
                { "message-type", MessageType.Error },
                { "button-type", MessageButtonType.Ok}
            }, (dr) => {
                // ImportFailedAction is dispatched only when the dialog closes with OK; any other
                // result dispatches nothing.
                if (dr.Result == ButtonResult.OK)
                {
                    next(new ImportFailedAction());
                }
            });
        });
    }

    /// <summary>
    /// 誤ったファイルのロードしたときのアクションをdispatch
    /// </summary>
    /// <param name="next"></param>
    private void DispatchOnFailureActionForLoadInvalidFile(Dispatcher next)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Shows the same err_failedLoadFile message as a read failure, so an invalid file and
            // an unreadable one look alike to the user; the OK handling matches too.
            _dialogService.ShowDialog("MessageDialog", new DialogParameters
            {
                { "message", Resources.err_failedLoadFile  },
                { "message-type", MessageType.Error },
                { "button-type", MessageButtonType.Ok}
            }, (dr) => {
                if (dr.Result == ButtonResult.OK)
                {
                    next(new ImportFailedAction());
                }
            });
        });
    }

    /// <summary>
    /// SystemInformationの作成
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action">ExportButtonClickedActionのMessage</param>
    /// <returns></returns>
    private SystemInformation CreateSystemInformation(IStore<State> store, ExportButtonClickedAction action)
    {
        var system = new SystemInformation();
        // When the flag is false, ConnectionSetting is not filled and an empty SystemInformation
        // is returned.
        if (action.DoesSaveSystemInformation) { system.ConnectionSetting = store.GetState().ApplicationState.SystemConnection; }
        return system;
    }

    /// <summary>
    /// DeviceSettingの作成
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private DeviceSetting CreateDeviceSetting(IStore<State> store, ExportButtonClickedAction action)
    {
        // Returns an empty DeviceSetting unless DoesSaveDeviceSetting is set.
        var device = new DeviceSetting();
        if (action.DoesSaveDeviceSetting)
        {
            device.Cameras = store.GetState().DeviceState.Cameras?.Select(c => c.DeepCopy()).ToList();
            device.McoCameras = store.GetState().McoState.Cameras;
            device.OverheadCameras = store.GetState().DeviceState.OverheadCameras?.Select(c => c.DeepCopy()).ToList();
            // Calibration is included only when it is exported, and then without its
            // CalibrationResult. The cameras and the calibration are copies, so the resets below
            // leave the state as it was.
            var calibration = action.DoesExportCalibrationSetting ? store.GetState().CalibrationSettingState.Calibration : null;
            device.Calibration = calibration == null ? null : new Calibration { BaselineDistance = calibration.BaselineDistance, Markers = calibration.Markers, Cameras = calibration.Cameras, OverheadCameras = calibration.OverheadCameras, FloorMarkerId = calibration.FloorMarkerId, FlipMode = calibration.FlipMode };
            // Connection states are reset to None. Without calibration export, Position and
            // Orientation are set to null; the overhead loop repeats the same rules.
            if (device.Cameras != null)
            {
                foreach (var camera in device.Cameras)
                {
                    if (camera.CameraConnectionInformation != null)
                    {
                        camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }
                    if (camera.SubDeviceConnectionInformation != null)
                    {
                        camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }
                    if (!action.DoesExportCalibrationSetting)
                    {
                        camera.Position = null;
                        camera.Orientation = null;
                    }
                }
            }
            if (device.OverheadCameras != null)
            {
                foreach (var camera in device.OverheadCameras)
                {
                    if (camera.CameraConnectionInformation != null)
                    {
                        camera.CameraConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }
                    if (camera.SubDeviceConnectionInformation != null)
                    {
                        camera.SubDeviceConnectionInformation.ConnectionState = CameraConnectionState.None;
                    }
                    if (!action.DoesExportCalibrationSetting)
                    {
                        camera.Position = null;
                        camera.Orientation = null;
                    }
                }
            }
        }
        return device;
    }

    /// <summary>
    /// RoleSettingの作成
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private RoleSetting CreateRoleSetting(IStore<State> store, ExportButtonClickedAction action)
    {
        // Role data is read entirely from McoState, as in the store overload of SaveRoleSetting.
        // Without DoesSaveRoleSetting an empty RoleSetting is returned.
        var role = new RoleSetting();
        if (action.DoesSaveRoleSetting)
        {
            role.Roles = store.GetState().McoState.Roles;
            role.RoleSets = store.GetState().McoState.RoleSets;
            role.VirtualCameras = store.GetState().McoState.VirtualCameras;
            role.McoSettings = store.GetState().McoState.Settings;
            role.AdjustmentMethod = store.GetState().McoState.AdjustmentMethod;
            role.DisplayUnitSettings = store.GetState().McoState.DisplayUnitSettings;
        }
        return role;
    }

    /// <summary>
    /// StageAndNoTrackAreaSettingの作成
    /// </summary>
    /// <param name="store"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private StageAndNoTrackAreaSetting CreateStageAndNoTrackAreaSetting(IStore<State> store, ExportButtonClickedAction action)
    {
        // Returns an empty setting unless DoesSaveStageAndNoTrackAreaSetting is set; Stage and
        // NoTrackAreas come from CalibrationSettingState.
        var stageAndNoTrackAreaSetting = new StageAndNoTrackAreaSetting();
        if (action.DoesSaveStageAndNoTrackAreaSetting)
        {
            stageAndNoTrackAreaSetting.Stage = store.GetState().CalibrationSettingState.Stage;
            stageAndNoTrackAreaSetting.NoTrackAreas = store.GetState().CalibrationSettingState.NoTrackAreas;
        }
        return stageAndNoTrackAreaSetting;
    }

    #endregion ExportImport

    #region 文字列サイズ制約

    /// <summary>
    /// 文字列の制約を超えた部分を削除して返す
    /// </summary>
    /// <param name="input"></param>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    private string DeleteExceededStringLimit(string input, int maxLength)
    {
        // A null input is turned into an empty string, so the result is never null.
        if (input is null)
        {
            input = string.Empty;
        }

        // Keeps the first maxLength characters. Example with maxLength 5: "ABCDEFG" becomes
        // "ABCDE", "ABCDE" goes through Substring with the same content, and "ABC" falls through
        // to the return below.
        if (input.Length >= maxLength)
        {
            return input.Substring(0, maxLength);
        }

        return input;
    }

    #endregion 文字列サイズ制約
}
