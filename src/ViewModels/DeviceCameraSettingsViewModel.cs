/*
 * Backs a Prism dialog that shows a fixed grid of six camera slots, numbered 1 to 6, and keeps
 * them in step with the store. Store subscriptions push camera data, switching IDs and machine
 * status into the ObservableCamera rows, skipping the row whose edit dialog is open. Edit, delete
 * and a switching-ID change each rebuild the list of occupied slots, dispatch it as a save
 * followed by the after-save action, and then send only the changed cameras or removed IDs to the
 * running system. A slot counts as occupied when its device type is the system camera or it has an
 * IPv4 address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// デバイス・カメラ設定ウィンドウのViewModel
    /// </summary>
    public class DeviceCameraSettingsViewModel : BindableBase, IDialogAware
    {
        #region Field
        /// <summary>
        /// IStore
        /// </summary>
        private readonly IStore<State> _store;

        /// <summary>
        /// Cameras更新通知用IDisposable
        /// </summary>
        private readonly IDisposable _camerasUnsubscriber;

        /// <summary>
        /// VirtualCameras更新通知用IDisposable
        /// </summary>
        private readonly IDisposable _virtualCamerasUnsubscriber;

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        private readonly IDialogService _dialogService;

        /// <summary>
        /// カメラリスト
        /// </summary>
        private ObservableCollection<ObservableCamera> _cameraList = new ObservableCollection<ObservableCamera>();

        /// <summary>
        /// 編集中カメラID
        /// </summary>
        private string _editCameraId = string.Empty;

        /// <summary>
        /// 編集ボタン押下可否
        /// </summary>
        private bool _canUseEditButton;

        /// <summary>
        /// 削除ボタン押下可否
        /// </summary>
        private bool _canUseDeleteButton;

        /// <summary>
        /// 登録数表示
        /// </summary>
        private string _cameraCount;
        #endregion

        #region Constructor
        /// <summary>
        /// デバイス・カメラ設定ウィンドウのViewModel初期化メソッド
        /// </summary>
        public DeviceCameraSettingsViewModel(IStore<State> store, IDialogService dialogService)
        {
            _store = store;

            _dialogService = dialogService;

            // Slots are created once with IDs 1 through 6 and are never added or removed; store
            // data only fills or empties them. Each row is given DeduplicateCameraIdOnChanged as
            // the callback through which it reports itself as changed. They are made before the
            // subscriptions below, so each subscription's first push of the current state fills
            // them.
            foreach (int id in Enumerable.Range(1, 6))
            {
                Camera camera = new Camera() { Id = id };
                CameraList.Add(new ObservableCamera(camera, _store, _dialogService, DeduplicateCameraIdOnChanged));
            }

            // Handle kept so OnDialogClosed can stop camera updates. DistinctUntilChanged compares
            // the List reference, so the handler runs only when state holds a different list
            // object; in-place changes to the same list are not seen.
            _camerasUnsubscriber = _store.DistinctUntilChanged<State, List<Camera>>(state => state.DeviceState.Cameras).Subscribe(state =>
            {
                InfoStateCameraChanged(state.DeviceState.Cameras);
            });

            _virtualCamerasUnsubscriber = _store.DistinctUntilChanged<State, List<VirtualCamera>>(state => state.McoState.VirtualCameras).Subscribe(state =>
            {
                InfoStateVirtualCameraChanged(state.McoState.VirtualCameras);
            });
                
            _store.DistinctUntilChanged<State, MachineStatus>(state => state.McoState.Status).Subscribe(state =>
            {
                UpdateStatus(state.McoState.Status);
            });
        }
        #endregion

        #region Event
        /// <summary>
        /// Raised by CloseDialog to ask Prism's dialog service to close the window with a result.
        /// </summary>
        public event Action<IDialogResult> RequestClose;
        #endregion

        #region Property
        /// <summary>
        /// カメラリスト
        /// </summary>
        public ObservableCollection<ObservableCamera> CameraList
        {
            get => _cameraList;
            set => SetProperty(ref _cameraList, value);
        }

        /// <summary>
        /// 編集ボタン押下可否
        /// </summary>
        public bool CanUseEditButton
        {
            get => _canUseEditButton;
            set => SetProperty(ref _canUseEditButton, value);
        }

        /// <summary>
        /// 削除ボタン押下可否
        /// </summary>
        public bool CanUseDeleteButton
        {
            get => _canUseDeleteButton;
            set => SetProperty(ref _canUseDeleteButton, value);
        }

        /// <summary>
        /// 映像ソース数(切り替え用カメラID数)
        /// </summary>
        public string CameraCount
        {
            get => _cameraCount;
            private set => SetProperty(ref _cameraCount, value);
        }

        /// <summary>
        /// Dialog title comes from the import resource string.
        /// </summary>
        public string Title => Properties.Resources.import;
        #endregion

        #region Action
        /// <summary>
        /// 編集ボタン押下時操作
        /// </summary>
        private DelegateCommand _onEditButtonClicked;
        /// <summary>
        /// Created on first access and then reused, so bindings always see the same command
        /// instance.
        /// </summary>
        public DelegateCommand OnEditButtonClicked => _onEditButtonClicked ?? (_onEditButtonClicked = new DelegateCommand(ExecuteEditDialog));

        /// <summary>
        /// 削除ボタン押下時操作
        /// </summary>
        private DelegateCommand _onDeleteModeButtonClicked;
        public DelegateCommand OnDeleteModeButtonClicked => _onDeleteModeButtonClicked ?? (_onDeleteModeButtonClicked = new DelegateCommand(RemoveCameraList));

        /// <summary>
        /// 一覧表の選択状態変更(カメラリスト)
        /// </summary>
        private DelegateCommand _onSelectionChanged;
        /// <summary>
        /// The view invokes this when the grid selection changes, so the button enabling follows
        /// the rows' IsSelected flags.
        /// </summary>
        public DelegateCommand OnSelectionChanged => _onSelectionChanged ?? (_onSelectionChanged = new DelegateCommand(UpdateCanEditDelete));
        #endregion

        #region Method
        /// <inheritdoc />
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <inheritdoc />
        public void OnDialogClosed()
        {
            // Ends camera and switching-ID updates once the dialog has closed, so rows of a closed
            // dialog are no longer rewritten.
            _camerasUnsubscriber.Dispose();
            _virtualCamerasUnsubscriber.Dispose();
        }

        /// <inheritdoc />
        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        private void CloseDialog(bool isOK = true)
        {
            // Any argument other than true is reported as Cancel.
            RequestClose?.Invoke(new DialogResult(isOK ? ButtonResult.OK : ButtonResult.Cancel));
        }

        /// <summary>
        /// InfoState.Cameras更新時の操作
        /// カメラデータのみ更新でViewModel側の切り替え用カメラIDリストは更新しない(カメラとの接続確立まで切り替え用カメラIDを固定表示するため)
        /// </summary>
        /// <param name="cameras">情報管理カメラリスト</param>
        private void InfoStateCameraChanged(List<Camera> cameras)
        {
            // A null list is ignored entirely, which leaves the rows, the count and the buttons as
            // they were.
            if (cameras != null)
            {
                foreach (ObservableCamera camera in CameraList)
                {
                    // _editCameraId holds the row's CameraNo while its edit dialog is open (set in
                    // ExecuteEditDialog) and is cleared when the dialog returns, so store pushes
                    // do not overwrite values the user is editing.
                    if (camera.CameraNo == _editCameraId)
                    {
                        // モーダルダイアログ表示中のカメラデータ更新処理を省略する
                        continue;
                    }

                    // Matches the integer Id rendered as text against CameraNo, e.g. Id 3 matches
                    // row "3". A slot with no store camera is fed a default Camera instead, so
                    // data from a camera no longer in the store does not stay on screen.
                    Camera storeCamera = cameras.Find(c => c.Id.ToString() == camera.CameraNo);
                    if (storeCamera != null)
                    {
                        camera.UpdateCameraData(storeCamera);
                    }
                    else
                    {
                        camera.UpdateCameraData(new Camera());
                    }
                }

                // Count and button state are refreshed from the store list after all rows are
                // updated.
                UpdateRegisteredCameraCount(cameras);
                UpdateCanEditDelete();
            }
        }

        /// <summary>
        /// InfoState.VirtualCameras更新時の操作
        /// 切り替え用カメラIDリストのみ更新でStore.VirtualCameras更新時にカメラデータ更新
        /// </summary>
        /// <param name="cameras">情報管理カメラリスト</param>
        private void InfoStateVirtualCameraChanged(List<VirtualCamera> cameras)
        {
            // Unlike InfoStateCameraChanged there is no null check; every row except the one being
            // edited receives the whole list as passed.
            foreach (ObservableCamera camera in CameraList)
            {
                if (camera.CameraNo == _editCameraId)
                {
                    // モーダルダイアログ表示中のカメラデータ更新処理を省略する
                    continue;
                }
                camera.UpdateVirtualCameraData(cameras);
            }
        }

        /// <summary>
        /// カメラデータ保存ボタン処理
        /// </summary>
        private void ExecuteSave()
        {
            // カメラリストを保存対象に絞り込み
            List<ObservableCamera> saveTarget = CameraList.Where(c => ConvertStringToConnectionDeviceType(c.DeviceType) == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();

            // saveTarget holds every occupied slot, not just the edited one, so the save action
            // carries the full set of cameras; empty slots are left out.
            List<Camera> cameras = ConvertObservableCameraListToCameraList(saveTarget);
            List<McoCamera> mcoCameras = ConvertObservableCameraListToMcoCameraList(saveTarget);

            // 保存ボタン押下時Store通知
            _store.Dispatch(new DeviceCameraSettingSaveButtonClickedAction() { Value = cameras, McoCameras = mcoCameras });
            // The after-save action is dispatched second, after the save action.
            _store.Dispatch(new AfterDeviceCameraSettingSaveButtonClickedAction());

            // Only selected rows go to the system; when called from the edit dialog that is the
            // single row just edited. The status is read from state after both dispatches.
            UpdateDeviceCameraToSystem(ConvertObservableCameraListToCameraList(saveTarget.Where(c => c.IsSelected).ToList()), null, _store.GetState().McoState.Status);
        }

        /// <summary>
        /// 切替カメラID一意対処処理
        /// </summary>
        /// <param name="changedCamera">変更カメラ</param>
        private void DeduplicateCameraIdOnChanged(ObservableCamera changedCamera)
        {
            // Without a list or a changed row there is nothing to compare, so nothing is saved or
            // sent.
            if (CameraList == null || changedCamera == null)
            {
                return;
            }

            // Starts with the changed row and collects every row whose switching ID gets cleared,
            // because those rows changed too and must be sent to the system.
            List<string> changedIds = new List<string>() { changedCamera.CameraNo };

            // 同じカメラIDを除外
            if (changedCamera.CurrentCameraId != 0)
            {
                // 変更カメラと切替カメラIDが被っているカメラが現れたら解除
                CameraList.Where(c => c.CurrentCameraId == changedCamera.CurrentCameraId && c.CameraNo != changedCamera.CameraNo).ToList().ForEach(c =>
                {
                    // Zero is the unassigned value: a row set to 0 clears no others, and a row
                    // that loses a duplicate is set to 0. Example: row 2 takes switching ID 4,
                    // which row 5 held; row 5 becomes 0 and changedIds is ["2","5"].
                    c.CurrentCameraId = 0;
                    changedIds.Add(c.CameraNo);
                });
            }

            // Same occupied-slot filter as ExecuteSave; the full set is saved even though only the
            // rows in changedIds are sent on.
            List<ObservableCamera> saveTarget = CameraList.Where(c => ConvertStringToConnectionDeviceType(c.DeviceType) == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();

            // 保存ボタン押下時Store通知
            _store.Dispatch(new DeviceCameraSettingSaveButtonClickedAction() { Value = ConvertObservableCameraListToCameraList(saveTarget), McoCameras = ConvertObservableCameraListToMcoCameraList(saveTarget) });
            _store.Dispatch(new AfterDeviceCameraSettingSaveButtonClickedAction());

            // Rows in changedIds that are not occupied are dropped here, so an empty slot whose ID
            // was cleared sends nothing to the system.
            UpdateDeviceCameraToSystem(ConvertObservableCameraListToCameraList(saveTarget.Where(c => changedIds.Contains(c.CameraNo)).ToList()), null, _store.GetState().McoState.Status);
        }

        /// <summary>
        /// カメラ一覧変換処理
        /// </summary>
        /// <param name="oCameraList">カメラ一覧</param>
        /// <returns>カメラデータ一覧</returns>
        private List<Camera> ConvertObservableCameraListToCameraList(List<ObservableCamera> oCameraList)
        {
            List<Camera> cameras = new List<Camera>();

            foreach (ObservableCamera observableCamera in oCameraList)
            {
                // An empty IPv4 text is stored as null rather than as an empty string.
                IpAddress address = new IpAddress()
                {
                    V4 = string.IsNullOrEmpty(observableCamera.CameraIPv4Address) ? null : observableCamera.CameraIPv4Address
                };

                ConnectionDeviceType connectionDeviceType = ConvertStringToConnectionDeviceType(observableCamera.DeviceType);

                DeviceType deviceType = new DeviceType()
                {
                    Type = connectionDeviceType
                };

                // System cameras get no connection information (null). Every other type, including
                // None for an unrecognised label, gets the address, MAC address, guest flag, port
                // and credentials.
                ConnectionInformation connectionInfo = connectionDeviceType != ConnectionDeviceType.SYSTEM_CAMERA
                    ? new ConnectionInformation()
                    {
                        Address = address,
                        MacAddress = observableCamera.MacAddress,
                        IsGuest = observableCamera.IsCameraGuest,
                        PortNo = observableCamera.CameraPort,
                        UserName = observableCamera.CameraUserName,
                        Password = observableCamera.CameraPassword

                    }
                    : null;

                // int.Parse reads the numeric slot number that the constructor gave each row.
                // CurrentCameraId is stored as VirtualCameraId, which carries the switching ID
                // into the store.
                Camera camera = new Camera()
                {
                    Id = int.Parse(observableCamera.CameraNo),
                    DeviceType = deviceType,
                    CameraConnectionInformation = connectionInfo,
                    Orientation = observableCamera.Orientation,
                    Position = observableCamera.Position,
                    VirtualCameraId = observableCamera.CurrentCameraId
                };
                cameras.Add(camera);
            }
            return cameras;
        }

        /// <summary>
        /// カメラ一覧変換処理
        /// </summary>
        /// <param name="oCameraList">カメラ一覧</param>
        /// <returns>MCO用カメラ一覧</returns>
        private List<McoCamera> ConvertObservableCameraListToMcoCameraList(List<ObservableCamera> oCameraList)
        {
            List<McoCamera> mcoCameras = new List<McoCamera>();

            foreach (ObservableCamera observableCamera in oCameraList)
            {
                // Every saved camera gets AutoControl On; apart from its number, no value is read
                // from the row.
                McoCamera mcoCamera = new McoCamera()
                {
                    Id = int.Parse(observableCamera.CameraNo),
                    AutoControl = OnOff.On,
                };
                mcoCameras.Add(mcoCamera);
            }
            return mcoCameras;
        }

        /// <summary>
        /// カメラデータ復元ボタン処理
        /// </summary>
        private void ExecuteRestore()
        {
            // Runs when the edit dialog closes without OK. _editCameraId is already cleared, so
            // every row, including the edited one, is reloaded from store state. Rows with no
            // store camera are emptied with RemoveCameraData, not fed a default Camera as in
            // InfoStateCameraChanged.
            List<VirtualCamera> virtualCameras = _store.GetState().McoState.VirtualCameras;
            foreach (ObservableCamera camera in CameraList)
            {
                Camera storeCamera = _store.GetState().DeviceState.Cameras.Find(c => c.Id.ToString() == camera.CameraNo);
                if (storeCamera != null)
                {
                    camera.UpdateCameraData(storeCamera);
                }
                else
                {
                    camera.RemoveCameraData();
                }
                // The switching IDs are reloaded too, since store pushes skipped the edited row
                // while its dialog was open.
                camera.UpdateVirtualCameraData(virtualCameras);
            }

            // Rows may have been emptied, so the edit and delete buttons are re-evaluated.
            UpdateCanEditDelete();
        }

        /// <summary>
        /// 登録台数表示更新処理
        /// </summary>
        /// <param name="cameras">登録カメラリスト</param>
        private void UpdateRegisteredCameraCount(List<Camera> cameras)
        {
            // Shows the registered count over the fixed capacity of six; e.g. 4 store cameras
            // gives "(4/6)". The count is the length of the store list, not the number of occupied
            // rows.
            CameraCount = "(" + cameras.Count.ToString() + "/" + 6.ToString() + ")";
        }

        /// <summary>
        /// 状態の更新
        /// </summary>
        /// <param name="state">状態</param>
        private void UpdateStatus(MachineStatus state)
        {
            // While the machine is Off or Booting, every row shows the not-connected text for both
            // camera and sub-device, and the store cameras are not read.
            if ((state == MachineStatus.Off) || (state == MachineStatus.Booting))
            {
                foreach (ObservableCamera camera in CameraList)
                {
                    camera.State = Properties.Resources.notConnectedSystem + "/" + Properties.Resources.notConnectedSystem;
                }
                return;
            }

            foreach (ObservableCamera camera in CameraList)
            {
                Camera storeCamera = _store.GetState().DeviceState.Cameras.Find(c => c.Id.ToString() == camera.CameraNo);
                // A slot with no store camera passes null through the null-conditional chain;
                // ConvertCameraConnectionStateToString decides what text null becomes. The row
                // shows camera state and sub-device state joined by "/".
                string cameraState = camera.ConvertCameraConnectionStateToString(storeCamera?.CameraConnectionInformation?.ConnectionState);
                string speakerState = camera.ConvertCameraConnectionStateToString(storeCamera?.SubDeviceConnectionInformation?.ConnectionState);
                camera.State = cameraState + "/" + speakerState;
            }
        }

        /// <summary>
        /// カメラ編集処理
        /// </summary>
        private void ExecuteEditDialog()
        {

            // SingleOrDefault gives null when nothing is selected and throws when more than one
            // row is, which is why UpdateCanEditDelete enables the edit button only for exactly
            // one selected row.
            ObservableCamera editTarget = CameraList.SingleOrDefault(c => c.IsSelected);
            if (editTarget != null)
            {
                // Set before the dialog opens so that store updates made during editing skip this
                // row; the callback clears it first, before save or restore reads the rows.
                _editCameraId = editTarget.CameraNo;
                // Passes the row's current values to the connection dialog, with the port as text.
                // The callback runs when the dialog closes.
                _dialogService.ShowDialog("CameraConnectionInformation", new DialogParameters()
                {
                    { "fromDeviceCameraSettings", true },
                    { "id", int.Parse(editTarget.CameraNo) },
                    { "deviceType", ConvertStringToConnectionDeviceType(editTarget.DeviceType) },
                    { "cameraIpv4Address", editTarget.CameraIPv4Address },
                    { "cameraUserName", editTarget.CameraUserName },
                    { "cameraPassword", editTarget.CameraPassword },
                    { "isCameraGuest", editTarget.IsCameraGuest },
                    { "cameraPort", editTarget.CameraPort.ToString() },
                    { "position", editTarget.Position }
                }, dr =>
                {
                    _editCameraId = string.Empty;
                    switch (dr.Result)
                    {
                        // OK without a "camera" parameter changes and saves nothing, so the row
                        // keeps the values it had before the dialog.
                        case ButtonResult.OK:
                            DeviceCameraSettingsEditedCamera deviceCameraSettingsEditedCamera = dr.Parameters.GetValue<DeviceCameraSettingsEditedCamera>("camera");
                            if (deviceCameraSettingsEditedCamera != null)
                            {
                                UpdateObservableCameraByDeviceCameraSettingsEditedCamera(deviceCameraSettingsEditedCamera);
                                ExecuteSave();
                            }
                            break;
                        default:
                            // Cancel or any other result reloads all rows from the store.
                            ExecuteRestore();
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// ダイアログ編集終了したカメラのカメラデータ更新
        /// </summary>
        /// <param name="deviceCameraSettingsEditedCamera">編集済みカメラ</param>
        private void UpdateObservableCameraByDeviceCameraSettingsEditedCamera(DeviceCameraSettingsEditedCamera deviceCameraSettingsEditedCamera)
        {
            if (deviceCameraSettingsEditedCamera != null)
            {
                // Found by matching the edited Id as text against CameraNo; an Id with no row
                // changes nothing.
                ObservableCamera updateTarget = CameraList.SingleOrDefault(c => c.CameraNo == deviceCameraSettingsEditedCamera.Id.ToString());
                if (updateTarget != null)
                {
                    // Missing connection information falls back to empty strings, false and port
                    // 0. A camera left with no IPv4 address stays occupied only if its type is the
                    // system camera.
                    updateTarget.DeviceType = updateTarget.ConvertConnectionDeviceTypeToString(deviceCameraSettingsEditedCamera.DeviceType?.Type);
                    updateTarget.CameraIPv4Address = deviceCameraSettingsEditedCamera.CameraConnectionInformation?.Address?.V4 ?? string.Empty;
                    updateTarget.MacAddress = string.Empty; //カメラ接続情報を変更したらMacAddressはリセットする
                    updateTarget.IsCameraGuest = deviceCameraSettingsEditedCamera.CameraConnectionInformation?.IsGuest ?? false;
                    updateTarget.CameraPort = deviceCameraSettingsEditedCamera.CameraConnectionInformation?.PortNo ?? 0;
                    updateTarget.CameraUserName = deviceCameraSettingsEditedCamera.CameraConnectionInformation?.UserName ?? string.Empty;
                    updateTarget.CameraPassword = deviceCameraSettingsEditedCamera.CameraConnectionInformation?.Password ?? string.Empty;
                    updateTarget.Position = deviceCameraSettingsEditedCamera.Position;
                }
            }
        }

        /// <summary>
        /// カメラ削除処理
        /// </summary>
        private void RemoveCameraList()
        {
            // Only selected, occupied rows are removed, so a selected empty slot is ignored. Their
            // numbers are collected before RemoveCameraData runs.
            List<ObservableCamera> toRemoves = CameraList.Where(c => c.IsSelected).Where(c => ConvertStringToConnectionDeviceType(c.DeviceType) == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();
            List<int> removeIds = toRemoves.Select(c => int.Parse(c.CameraNo)).ToList();

            foreach (ObservableCamera camera in toRemoves)
            {
                camera.RemoveCameraData();
            }

            // Recomputed after clearing, so the removed cameras are missing from the full list
            // that is saved.
            List<ObservableCamera> saveTarget = CameraList.Where(c => ConvertStringToConnectionDeviceType(c.DeviceType) == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();
            List<Camera> cameras = ConvertObservableCameraListToCameraList(saveTarget);
            List<McoCamera> mcoCameras = ConvertObservableCameraListToMcoCameraList(saveTarget);

            // 保存ボタン押下時Store通知
            _store.Dispatch(new DeviceCameraSettingSaveButtonClickedAction() { Value = cameras, McoCameras = mcoCameras });
            _store.Dispatch(new AfterDeviceCameraSettingSaveButtonClickedAction());

            // Only the removed IDs go to the system, with no modify list.
            UpdateDeviceCameraToSystem(null, removeIds, _store.GetState().McoState.Status);
        }

        /// <summary>
        /// 編集ボタン削除ボタン押下可否更新
        /// </summary>
        private void UpdateCanEditDelete()
        {
            // Edit needs exactly one selected row and delete needs at least one; e.g. two selected
            // rows enable delete only.
            List<ObservableCamera> selectedCameras = CameraList.Where(c => c.IsSelected).ToList();

            if (selectedCameras?.Count != 1)
            {
                CanUseEditButton = false;
            }
            else 
            {
                CanUseEditButton = true;
            }

            if (selectedCameras == null || selectedCameras.Count < 1)
            {
                CanUseDeleteButton = false;
            }
            else
            {
                CanUseDeleteButton = true;
            }
        }

        /// <summary>
        /// 文字列をConnectionDeviceTypeに変換する
        /// </summary>
        /// <param name="item">文字列(表示物)</param>
        /// <returns>ConnectionDeviceType</returns>
        private ConnectionDeviceType ConvertStringToConnectionDeviceType(string item)
        {

            // Compares exactly against the resource strings for the displayed labels; any other
            // text, including an empty one, maps to None.
            if (item == Properties.Resources.remoteCamera)
            {
                return ConnectionDeviceType.REMOTE_CAMERA;
            }
            else if (item == Properties.Resources.ceos)
            {
                return ConnectionDeviceType.CEOS;
            }
            else if (item == Properties.Resources.videoCamera)
            {
                return ConnectionDeviceType.VIDEO_CAMERA;
            }
            else if (item == Properties.Resources.systemCamera)
            {
                return ConnectionDeviceType.SYSTEM_CAMERA;
            }
            else
            {
                return ConnectionDeviceType.None;
            }
        }

        /// <summary>
        /// カメラ一覧再読み込み用メソッド
        /// </summary>
        /// <param name="modifyCameraList">変更カメラリスト</param>
        /// <param name="removeCameraIdList">削除カメラIDリスト</param>
        /// <param name="status">状態</param>
        private void UpdateDeviceCameraToSystem(List<Camera> modifyCameraList, List<int> removeCameraIdList, MachineStatus status)
        {
            // Nothing is sent while the machine is Off or Booting, although the caller has already
            // updated the store. If both lists are null nothing is sent; otherwise a null list
            // becomes an empty one, so the action always carries both lists.
            if ((status != MachineStatus.Off) && (status != MachineStatus.Booting))
            {
                if (modifyCameraList != null || removeCameraIdList != null)
                {
                    _store.Dispatch(new UpdateDeviceCameraRequestedAction()
                    {
                        ModifyList = modifyCameraList ?? new List<Camera>(),
                        RemoveList = removeCameraIdList ?? new List<int>(),
                    });
                }
            }
        }
        #endregion
    }
}
