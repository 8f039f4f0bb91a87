/*
 * Keeps two fixed overhead camera slots in sync with the store's camera list and lets the operator
 * edit one selected slot or clear selected slots. Each change saves the whole configured list to
 * the store. Unless the machine is shut down or booting, it then dispatches a request that carries
 * only the changed or removed cameras. Store subscriptions drive edit-mode button locking, slot
 * refreshes and connection-state text. While the edit dialog is open, _editCameraId marks that
 * slot so store updates skip it until the dialog callback clears the mark.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using RoleSettingApp.Models.States;
using Redux;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Ioc;
using Prism.Services.Dialogs;
using OverheadCamera = RoleSettingApp.Models.States.Camera;
using DeviceCameraSettingsEditedCamera = RoleSettingApp.Models.States.DeviceCameraSettingsEditedCamera;
using RoleSettingApp.Actions;

namespace RoleSettingApp.ViewModels
{
    public class OverheadCameraSettingsViewModel: BindableBase, IDialogAware
    {

        /// <summary>
        /// Used only as the denominator of the CameraCount text; the slots themselves are the two
        /// created in the constructor.
        /// </summary>
        private const int MaxCameraCount = 2;

        private readonly IStore<RoleSettingApp.Models.States.State> _store;
        /// <summary>
        /// All subscriptions are disposed in OnDialogClosed.
        /// </summary>
        private readonly IDisposable _isSettingEditingUnsubscriber;
        private readonly IDisposable _statusUnsubscriber;
        private readonly IDisposable _camerasUnsubscriber;
        private readonly IDialogService _dialogService;

        private DelegateCommand _onEditButtonClicked;
        private DelegateCommand _onDeleteModeButtonClicked;
        private DelegateCommand _onSelectionChanged;

        /// <summary>
        /// Slot order is Id 1 then Id 2, as added in the constructor.
        /// </summary>
        private ObservableCollection<ObservableOverheadCamera> _cameraList = new ObservableCollection<ObservableOverheadCamera>();
        private bool _isEditMode;
        private bool _canUseEditButton;
        private bool _canUseDeleteButton;
        private string _cameraCount;
        /// <summary>
        /// CameraNo of the slot whose edit dialog is open, or empty when none is;
        /// InfoStateCameraChanged leaves that slot untouched so store updates do not overwrite it
        /// mid-edit.
        /// </summary>
        private string _editCameraId = string.Empty;
        public event Action<IDialogResult> RequestClose;

        public ObservableCollection<ObservableOverheadCamera> CameraList
        {
            get { return _cameraList; }
            set { SetProperty(ref _cameraList, value); }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { SetProperty(ref _isEditMode, value); }
        }

        public bool CanUseEditButton
        {
            get { return _canUseEditButton; }
            set { SetProperty(ref _canUseEditButton, value); }
        }

        public bool CanUseDeleteButton
        {
            get { return _canUseDeleteButton; }
            set { SetProperty(ref _canUseDeleteButton, value); }
        }

        public string CameraCount
        {
            get { return _cameraCount; }
            private set { SetProperty(ref _cameraCount, value); }
        }

        /// <summary>
        /// Commands are created lazily on first access and have no CanExecute; the view gets
        /// enablement from CanUseEditButton and CanUseDeleteButton instead.
        /// </summary>
        public DelegateCommand OnEditOverheadCameraSettingsCameraListsButtonClicked =>
               _onEditButtonClicked ?? (_onEditButtonClicked = new DelegateCommand(ExecuteEditDialog));

        public DelegateCommand OnDeleteOverheadCameraSettingsCameraListsButtonClicked =>
               _onDeleteModeButtonClicked ?? (_onDeleteModeButtonClicked = new DelegateCommand(RemoveCameraList));

        /// <summary>
        /// Button availability is recomputed only through this command, an edit-mode change or a
        /// restore, so the view must invoke it whenever selection changes.
        /// </summary>
        public DelegateCommand OnSelectionChanged =>
               _onSelectionChanged ?? (_onSelectionChanged = new DelegateCommand(UpdateCanEditDelete));


        public string Title
        {
            get { return Properties.Resources.import; }
        }

        public OverheadCameraSettingsViewModel(IStore<RoleSettingApp.Models.States.State> store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;

            // Slots pair with store cameras by comparing Id.ToString() to CameraNo, so this slot
            // pairs with the store camera whose Id is 1. The slots are made before the
            // subscriptions below, so each subscription's first push of the current state fills
            // them.
            OverheadCamera oc1 = new OverheadCamera() { Id = 1 };
            CameraList.Add(new ObservableOverheadCamera(oc1, _store));
            OverheadCamera oc2 = new OverheadCamera() { Id = 2 };
            CameraList.Add(new ObservableOverheadCamera(oc2, _store));

            // Each subscription reacts only when its projected value changes, not on every store
            // update.
            _isSettingEditingUnsubscriber = _store.DistinctUntilChanged(state => state.ApplicationState.IsSettingEditing).Subscribe(state =>
            {
                IsSettingEditingStateChanged(state.ApplicationState.IsSettingEditing);
            });
            _camerasUnsubscriber = _store.DistinctUntilChanged(state => state.DeviceState.OverheadCameras).Subscribe(state =>
            {
                InfoStateCameraChanged(state.DeviceState.OverheadCameras);
            });
            // Refreshes every slot's connection text when the machine status changes.
            _statusUnsubscriber = _store.DistinctUntilChanged(state => state.McoState.Status).Subscribe(state =>
            {
                UpdateStatus(state.McoState.Status);
            });
        }

        public bool CanCloseDialog() => true;
        public void OnDialogClosed()
        {
            _isSettingEditingUnsubscriber.Dispose();
            _camerasUnsubscriber.Dispose();
            _statusUnsubscriber.Dispose();
        }
        public void OnDialogOpened(IDialogParameters parameters) { }

        private void CloseDialog(bool isOK = true)
        {
            RequestClose?.Invoke(new DialogResult(isOK ? ButtonResult.OK : ButtonResult.None));
        }

        private void IsSettingEditingStateChanged(bool state)
        {
            IsEditMode = state;

            UpdateCanEditDelete();
        }

        /// <summary>
        /// A null list leaves slots and count untouched; a slot with no matching store camera is
        /// reset with a blank camera.
        /// </summary>
        private void InfoStateCameraChanged(List<OverheadCamera> cameras)
        {
            if (cameras != null)
            {
                foreach (var ocs in CameraList)
                {
                    if (ocs.CameraNo != _editCameraId)
                    {
                        var cam = cameras.Find(camera => camera.Id.ToString() == ocs.CameraNo);
                        if (cam != null)
                        {
                            ocs.UpdateCameraData(cam);
                        }
                        else
                        {
                            ocs.UpdateCameraData(new OverheadCamera());
                        }
                    }
                }

                UpdateRegisteredCameraCount();
            }
        }

        private void ExecuteSave(OverheadCamera camera)
        {
            if (camera == null)
            {
                return;
            }

            // Only system cameras or slots with an IPv4 address are saved; an empty network slot
            // is left out of the stored list.
            var filteredCameraLists = CameraList.Where(c => c.DeviceType == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();
            var cameraLists = ConvertObservableOverheadCameraListToCameraList(filteredCameraLists);

            int updateIndex = cameraLists.FindIndex(c => c.Id == camera.Id);
            // The edited camera is new when its slot was empty: it is appended and the list
            // re-sorted, e.g. [2] plus camera 1 becomes [1, 2].
            if (updateIndex < 0)
            {
                cameraLists.Add(camera);
                cameraLists = cameraLists.OrderBy(c => c.Id).ToList();
            }
            else
            {
                cameraLists[updateIndex] = camera;
            }

            // The store gets the full list, but the system request below carries only the edited
            // camera.
            _store.Dispatch(new OverheadCameraSettingSaveButtonClickedAction { Value = cameraLists });
            _store.Dispatch(new AfterOverheadCameraSettingSaveButtonClickedAction { });
            UpdateOverheadCameraToSystem(new List<OverheadCamera> { camera }, null, _store.GetState().McoState.Status);
        }

        private List<OverheadCamera> ConvertObservableOverheadCameraListToCameraList(List<ObservableOverheadCamera> oCameraList)
        {
            var cameraList = new List<OverheadCamera>();

            foreach (var oCamera in oCameraList)
            {
                // An empty address is stored as null rather than as an empty string.
                var ipAddress = new IpAddress
                {
                    V4 = string.IsNullOrEmpty(oCamera.CameraIPv4Address) ? null : oCamera.CameraIPv4Address
                };
                var deviceType = new DeviceType
                {
                    Type = oCamera.DeviceType
                };
                // System cameras carry no connection information at all.
                var connectionInfo = oCamera.DeviceType != ConnectionDeviceType.SYSTEM_CAMERA ? new ConnectionInformation
                {
                    Address = ipAddress,
                    IsGuest = oCamera.IsCameraGuest,
                    PortNo = oCamera.CameraPort,
                    UserName = oCamera.CameraUserName,
                    Password = oCamera.CameraPassword,
                } : null;
                // CameraNo must be numeric text, since int.Parse throws otherwise.
                var camera = new OverheadCamera
                {
                    Id = int.Parse(oCamera.CameraNo),
                    DeviceType = deviceType,
                    CameraConnectionInformation = connectionInfo,
                    Position = oCamera.Position,
                    Orientation = oCamera.Orientation,
                };

                cameraList.Add(camera);
            }

            return cameraList;
        }

        private void ExecuteRestore()
        {
            foreach (ObservableOverheadCamera ocs in CameraList)
            {
                // If the device state or its camera list is null, every slot is cleared with
                // RemoveCameraData.
                OverheadCamera cam = _store.GetState().DeviceState?.OverheadCameras?.Find(camera => camera.Id.ToString() == ocs.CameraNo);
                if (cam != null)
                {
                    ocs.UpdateCameraData(cam);
                }
                else
                {
                    ocs.RemoveCameraData();
                }
                // Restoring also resets each slot's edit marker.
                ocs.EditStatus = ObservableCameraEditStatus.None;
            }

            UpdateCanEditDelete();
        }

        private void UpdateRegisteredCameraCount()
        {

            // Counts slots whose IPv4 address is not the empty string; one configured slot gives
            // "(1/2)".
            CameraCount = "(" + (CameraList.Where(l => l.CameraIPv4Address != string.Empty)).Count() + "/" + MaxCameraCount + ")";
        }

        private void UpdateStatus(MachineStatus state)
        {
            // During shutdown or boot every slot shows the not-connected text regardless of store
            // data.
            if (state == MachineStatus.Shutdown || state == MachineStatus.Booting)
            {
                foreach (ObservableOverheadCamera cam in CameraList)
                {
                    cam.State = Properties.Resources.notConnectedSystem;
                }
            }
            else
            {
                foreach (ObservableOverheadCamera cam in CameraList)
                {
                    var connectionDevice = _store.GetState().DeviceState.OverheadCameras.Find(c => c.Id.ToString() == cam.CameraNo);
                    // A slot with no matching store camera passes null, and the converter produces
                    // its text.
                    cam.State = cam.ConvertCameraConnectionStateToString(connectionDevice?.CameraConnectionInformation?.ConnectionState);
                }
            }
        }

        private void ExecuteEditDialog()
        {
            // SingleOrDefault throws if more than one slot is selected; UpdateCanEditDelete
            // enables Edit only for exactly one selection.
            var selectedCamera = CameraList.SingleOrDefault(c => c.IsSelected);
            if (selectedCamera != null)
            {
                // Set before the dialog opens so store updates skip this slot until the callback
                // clears it.
                _editCameraId = selectedCamera.CameraNo;
                _dialogService.ShowDialog("CameraConnectionInformation", new DialogParameters
                {
                    { "fromDeviceCameraSettings", false },
                    { "id", int.Parse(selectedCamera.CameraNo) },
                    { "deviceType", selectedCamera.DeviceType },
                    { "cameraIpv4Address", selectedCamera.CameraIPv4Address },
                    { "cameraUserName", selectedCamera.CameraUserName },
                    { "cameraPassword", selectedCamera.CameraPassword },
                    { "isCameraGuest", false },
                    { "cameraPort", selectedCamera.CameraPort.ToString() },
                    { "position", selectedCamera.Position },
                }, (IDialogResult dr) => {
                    // Cleared first so that both the OK and the cancel path resume normal syncing.
                    _editCameraId = string.Empty;
                    if (dr.Result == ButtonResult.OK)
                    {
                        DeviceCameraSettingsEditedCamera deviceCameraSettingsEditedCamera = dr.Parameters.GetValue<DeviceCameraSettingsEditedCamera>("camera");
                        if (deviceCameraSettingsEditedCamera != null)
                        {
                            OverheadCamera saveCamera = ConvertDeviceCameraSettingsEditedCameraToCamera(deviceCameraSettingsEditedCamera);
                            ExecuteSave(saveCamera);
                        }
                    }
                    else
                    {
                        // Any non-OK result reloads every slot from the store, discarding values
                        // changed in the slots.
                        ExecuteRestore();
                    }
                });
            }
        }

        private OverheadCamera ConvertDeviceCameraSettingsEditedCameraToCamera(DeviceCameraSettingsEditedCamera deviceCameraSettingsEditedCamera)
        {
            // A null input yields a blank camera.
            OverheadCamera camera = new OverheadCamera();

            if (deviceCameraSettingsEditedCamera != null)
            {
                var overheadCamera = CameraList.SingleOrDefault(c => c.CameraNo == deviceCameraSettingsEditedCamera.Id.ToString());
                // Orientation is not edited in the dialog, so it is copied from the existing slot,
                // or null if no slot has that Id.
                camera = new OverheadCamera
                {
                    Id = deviceCameraSettingsEditedCamera.Id,
                    DeviceType = deviceCameraSettingsEditedCamera.DeviceType,
                    CameraConnectionInformation = deviceCameraSettingsEditedCamera.CameraConnectionInformation,
                    Position = deviceCameraSettingsEditedCamera.Position,
                    Orientation = overheadCamera?.Orientation,
                    VirtualCameraId = 0,
                };
                // The MAC address is always cleared on the saved camera.
                camera.CameraConnectionInformation.MacAddress = string.Empty;
            }

            return camera;
        }

        private void RemoveCameraList()
        {
            // ToList materialises the selection before slots are cleared, so clearing cannot
            // change which slots are removed or which IDs are reported.
            var selectedCameraLists = CameraList.Where(c => c.IsSelected).Where(c => c.DeviceType == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();

            var removeCameraIdLists = selectedCameraLists.Select(c => int.Parse(c.CameraNo)).ToList();

            foreach (var selectedCamera in selectedCameraLists)
            {
                selectedCamera.RemoveCameraData();
            }

            // Recomputed after clearing, so the removed slots drop out of the list saved to the
            // store.
            var filteredCameraLists = CameraList.Where(c => c.DeviceType == ConnectionDeviceType.SYSTEM_CAMERA || !string.IsNullOrEmpty(c.CameraIPv4Address)).ToList();

            var cameraLists = ConvertObservableOverheadCameraListToCameraList(filteredCameraLists);

            _store.Dispatch(new OverheadCameraSettingSaveButtonClickedAction { Value = cameraLists });
            _store.Dispatch(new AfterOverheadCameraSettingSaveButtonClickedAction { });
            // Removal sends only IDs, with no modify list.
            UpdateOverheadCameraToSystem(null, removeCameraIdLists, _store.GetState().McoState.Status);
        }

        private void UpdateCanEditDelete()
        {
            List<ObservableOverheadCamera> selectedCamera = CameraList.Where(c => c.IsSelected).ToList();
            // Edit needs exactly one selection and Delete at least one, and both are off in edit
            // mode; two selected slots enable Delete but not Edit.
            if (selectedCamera.Count != 1 || IsEditMode)
            {
                CanUseEditButton = false;
            }
            else
            {
                CanUseEditButton = true;
            }

            if (selectedCamera.Count < 1 || IsEditMode)
            {
                CanUseDeleteButton = false;
            }
            else
            {
                CanUseDeleteButton = true;
            }

        }

        private void UpdateOverheadCameraToSystem(List<OverheadCamera> modifyCameraList, List<int> removeCameraIdList, MachineStatus status)
        {
            // Nothing is sent while shut down or booting, though callers have already updated the
            // store.
            if (status != MachineStatus.Shutdown && status != MachineStatus.Booting)
            {
                // When both lists are null no request is sent; a single null list is replaced by
                // an empty one.
                if (modifyCameraList != null || removeCameraIdList != null)
                {
                    _store.Dispatch(new UpdateOverheadCamerasRequestedAction
                    {
                        ModifyList = modifyCameraList ?? new List<OverheadCamera>(),
                        RemoveList = removeCameraIdList ?? new List<int>(),
                    });
                }
            }
        }
    }
}
