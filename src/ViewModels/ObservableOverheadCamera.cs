/*
 * Presents one overhead camera from the store as a set of bindable properties for a camera row.
 * The constructor and UpdateCameraData copy a Camera's connection information into those
 * properties. Where the state, MAC address or model name is missing, they use the not-connected
 * resource text instead. RemoveCameraData returns the row to those defaults and marks it Deleted.
 * Clicking the address runs OnAddressClicked, which dispatches a SettingPageLinkClickedAction to
 * the shared store carrying the camera's address and port.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using RoleSettingApp.Models.States;
using System.Windows;
using Redux;
using RoleSettingApp.Actions;
using Prism.Events;

namespace RoleSettingApp.ViewModels {
    public class ObservableOverheadCamera : BindableBase {
        /// <summary>
        /// Shared store, used only by OpenSettingPage to dispatch the settings-page action.
        /// </summary>
        private readonly IStore<State> _store;

        private string _cameraNo;
        private string _macAddress;
        private string _state;
        private string _cameraIPv4Address;
        private string _modelName;
        private bool _isSelected = false;
        private ConnectionDeviceType _deviceType;
        private bool _isCameraGuest;
        /// <summary>
        /// Port used when a new row has no connection information, and the value RemoveCameraData
        /// restores.
        /// </summary>
        private int _cameraPort = 80;
        private string _cameraUsername;
        private string _cameraPassword;
        private Position? _position = null;
        private Orientation? _orientation = null;
        /// <summary>
        /// Neither the constructor nor UpdateCameraData sets this, so it holds the enum's default
        /// until assigned; RemoveCameraData sets it to Deleted.
        /// </summary>
        private ObservableCameraEditStatus _editStatus;

        private DelegateCommand<Uri> _onAddressClicked;

        /// <summary>
        /// The display strings go through their setters, while port, device type, guest flag,
        /// credentials, position and orientation are written straight to the backing fields.
        /// Missing connection information gives an empty address, empty credentials, port 80,
        /// device type None and a non-guest camera.
        /// </summary>
        public ObservableOverheadCamera(Camera src, IStore<State> store) {
            this._store = store;

            this.CameraNo = src.Id.ToString();
            this.CameraIPv4Address = src.CameraConnectionInformation?.Address?.V4 ?? string.Empty;
            this.State = src.CameraConnectionInformation?.ConnectionState != null
                ? this.ConvertCameraConnectionStateToString(src.CameraConnectionInformation.ConnectionState!.Value)
                : RoleSettingApp.Properties.Resources.notConnectedSystem;
            // An empty or missing MAC address or model name shows the not-connected resource text
            // rather than an empty string.
            this.MacAddress = string.IsNullOrEmpty(src.CameraConnectionInformation?.MacAddress)
                ? RoleSettingApp.Properties.Resources.notConnectedSystem
                : src.CameraConnectionInformation.MacAddress;
            this.ModelName = string.IsNullOrEmpty(src.CameraConnectionInformation?.ModelName)
                ? RoleSettingApp.Properties.Resources.notConnectedSystem
                : src.CameraConnectionInformation.ModelName;
            this._deviceType = src.DeviceType?.Type ?? ConnectionDeviceType.None;
            this._isCameraGuest = src.CameraConnectionInformation?.IsGuest ?? false;
            this._cameraPort = src.CameraConnectionInformation?.PortNo ?? 80;
            this._cameraUsername = src.CameraConnectionInformation?.UserName ?? string.Empty;
            this._cameraPassword = src.CameraConnectionInformation?.Password ?? string.Empty;
            this._position = src.Position;
            this._orientation = src.Orientation;
        }

        public string CameraNo {
            get => _cameraNo;
            set { SetProperty(ref _cameraNo, value); }
        }

        public string CameraIPv4Address {
            get => _cameraIPv4Address;
            set => SetProperty(ref _cameraIPv4Address, value);
        }

        public string State {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public string MacAddress {
            get => _macAddress;
            set => SetProperty(ref _macAddress, value);
        }

        public string ModelName {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }

        public bool IsSelected {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public ConnectionDeviceType DeviceType {
            get => _deviceType;
            set => SetProperty(ref _deviceType, value);
        }

        public bool IsCameraGuest {
            get => _isCameraGuest;
            set => SetProperty(ref _isCameraGuest, value);
        }

        public int CameraPort {
            get => _cameraPort;
            set => SetProperty(ref _cameraPort, value);
        }

        public string CameraUserName {
            get => _cameraUsername;
            set => SetProperty(ref _cameraUsername, value);
        }

        public string CameraPassword {
            get => _cameraPassword;
            set => SetProperty(ref _cameraPassword, value);
        }

        public Position? Position {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public Orientation? Orientation {
            get => _orientation;
            set => SetProperty(ref _orientation, value);
        }

        public ObservableCameraEditStatus EditStatus {
            get => _editStatus;
            set => SetProperty(ref _editStatus, value);
        }

        public DelegateCommand<Uri> OnAddressClicked {
            // The command is created on first access and then reused, and it can always execute.
            // Its Uri parameter is passed on to OpenSettingPage.
            get => _onAddressClicked ?? (_onAddressClicked = new((_) => OpenSettingPage(_), (_) => true));
        }

        /// <summary>
        /// Refreshes every displayed value from a newer Camera for the same row; CameraNo and
        /// EditStatus keep their current values. Unlike the constructor, a missing port keeps the
        /// current CameraPort instead of falling back to 80. Prism's SetProperty raises
        /// PropertyChanged only for values that actually differ.
        /// </summary>
        public void UpdateCameraData(Camera camera) {
            this.CameraIPv4Address = camera.CameraConnectionInformation?.Address?.V4 ?? string.Empty;
            this.State = this.ConvertCameraConnectionStateToString(camera.CameraConnectionInformation?.ConnectionState);
            this.MacAddress = string.IsNullOrEmpty(camera.CameraConnectionInformation?.MacAddress)
                ? RoleSettingApp.Properties.Resources.notConnectedSystem
                : camera.CameraConnectionInformation.MacAddress;
            this.ModelName = string.IsNullOrEmpty(camera.CameraConnectionInformation?.ModelName)
                ? RoleSettingApp.Properties.Resources.notConnectedSystem
                : camera.CameraConnectionInformation.ModelName;
            this.DeviceType = camera.DeviceType?.Type ?? ConnectionDeviceType.None;
            this.IsCameraGuest = camera.CameraConnectionInformation?.IsGuest ?? false;
            this.CameraPort = camera.CameraConnectionInformation?.PortNo ?? this.CameraPort;
            this.CameraUserName = camera.CameraConnectionInformation?.UserName!;
            this.CameraPassword = camera.CameraConnectionInformation?.Password!;
            this.Position = camera.Position;
            this.Orientation = camera.Orientation;
        }

        /// <summary>
        /// Produces the same values the constructor gives a camera with no connection information,
        /// keeps CameraNo, and flags the row Deleted.
        /// </summary>
        public void RemoveCameraData() {
            this.CameraIPv4Address = string.Empty;
            this.State = RoleSettingApp.Properties.Resources.notConnectedSystem;
            this.MacAddress = RoleSettingApp.Properties.Resources.notConnectedSystem;
            this.ModelName = RoleSettingApp.Properties.Resources.notConnectedSystem;
            this.DeviceType = ConnectionDeviceType.None;
            this.IsCameraGuest = false;
            this.CameraPort = 80;
            this.CameraUserName = string.Empty;
            this.CameraPassword = string.Empty;
            this.Position = null;
            this.Orientation = null;
            this.EditStatus = ObservableCameraEditStatus.Deleted;
        }

        /// <summary>
        /// Connected, Standby, Disconnected (unconnectable text) and Unauthorized
        /// (authentication-required text) each map to their own resource. Null, None and any value
        /// outside these cases give the not-connected text.
        /// </summary>
        public string ConvertCameraConnectionStateToString(CameraConnectionState? state) {
            if (null != state) {
                switch (state) {
                    case CameraConnectionState.Connected:
                        return RoleSettingApp.Properties.Resources.connected;
                    case CameraConnectionState.Standby:
                        return RoleSettingApp.Properties.Resources.standby;
                    case CameraConnectionState.Disconnected:
                        return RoleSettingApp.Properties.Resources.unconnectable;
                    case CameraConnectionState.Unauthorized:
                        return RoleSettingApp.Properties.Resources.requiredAuthentication;
                    case CameraConnectionState.None:
                    default:
                        return RoleSettingApp.Properties.Resources.notConnectedSystem;
                }
            }
            return RoleSettingApp.Properties.Resources.notConnectedSystem;
        }

        /// <summary>
        /// Builds the action from this row's current IPv4 address and port, with IsSsl set to
        /// false. The port is sent as text, so 8080 becomes "8080", and the uri argument is not
        /// read.
        /// </summary>
        private void OpenSettingPage(Uri uri) {
            this._store.Dispatch(new SettingPageLinkClickedAction() { IPv4Address = this.CameraIPv4Address, IsSsl = false, Port = this.CameraPort.ToString() });
        }
    }
}
