/*
 * Builds one bindable row of a camera list from a store camera record and keeps it current. The
 * constructor reads the record plus virtual-camera names from the Redux store. UpdateCameraData
 * refreshes the row from later records, UpdateVirtualCameraData rebuilds the virtual-camera
 * choices, and RemoveCameraData resets it to the not-connected look. A private flag is set when
 * the virtual-camera combo box opens and cleared when a choice is made. While it is set, updates
 * leave the selected id and the choice list alone. Commands dispatch a settings-page action to the
 * store or open the pose device dialog, and a selection change can call back to the owner through
 * the deduplicate callback.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Prism.Services.Dialogs;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// Holds the four edges of a rectangle as independent doubles; nothing here checks that MinX is
    /// at most MaxX or MinY at most MaxY.
    /// </summary>
    public class BoundingBox
    {
        /// <summary>
        /// 最小X座標
        /// </summary>
        public double MinX { get; set; }
        /// <summary>
        /// 最大X座標
        /// </summary>
        public double MaxX { get; set; }
        /// <summary>
        /// 最小Y座標
        /// </summary>
        public double MinY { get; set; }
        /// <summary>
        /// 最大Y座標
        /// </summary>
        public double MaxY { get; set; }
    }

    /// <summary>
    /// One camera row whose bound properties raise change notifications through Prism's
    /// SetProperty, which also implements the dialog contract with empty open and close handlers.
    /// </summary>
    public class ObservableCamera : BindableBase, IDialogAware
    {
        /// <summary>
        /// The store is read several times here, so all fields reflect one state snapshot only if
        /// nothing dispatches meanwhile; deduplicateAction may be null, in which case selection
        /// changes notify no one.
        /// </summary>
        public ObservableCamera(Models.States.Camera src, IStore<State> store, IDialogService dialogService, Action<ObservableCamera>? deduplicateAction = null)
        {
            _store = store;
            _dialogService = dialogService;
            var virtualCameras = _store.GetState().McoState.VirtualCameras;
            var cameras = _store.GetState().McoState.Cameras;
            CameraNo = src.Id.ToString();
            CameraIPv4Address = src.CameraConnectionInformation?.Address?.V4 ?? string.Empty;
            // Missing connection info or a null state both yield the not-connected text, so a
            // camera with no info shows that text on both sides of the slash.
            string state0 = src.CameraConnectionInformation?.ConnectionState is CameraConnectionState cs0
                ? ConvertCameraConnectionStateToString(cs0)
                : Resources.notConnectedSystem;
            string state1 = ConvertCameraConnectionStateToString(src.SubDeviceConnectionInformation?.ConnectionState);
            State = state0 + "/" + state1;
            MacAddress = string.IsNullOrEmpty(src.CameraConnectionInformation?.MacAddress) ? Resources.notConnectedSystem : src.CameraConnectionInformation.MacAddress;
            ModelName = string.IsNullOrEmpty(src.CameraConnectionInformation?.ModelName) ? Resources.notConnectedSystem : src.CameraConnectionInformation.ModelName;
            var virtualCameraSetting = _store.GetState().VirtualCameraSettingState;
            // The display name is looked up in VirtualCameraSettingState, while the choice list
            // below is filled from McoState.VirtualCameras; a null list or no match gives the
            // not-connected text.
            string displayName = virtualCameraSetting.VirtualCameraList?.FirstOrDefault(v => v.Id == src.VirtualCameraId)?.CameraName
                                 ?? Resources.notConnectedSystem;
            VirtualCameraName = displayName;

            // Ids 1 to 6 are always offered even when no virtual camera has that id, in which case
            // the entry shows an empty name, e.g. "#4：".
            for (int i = 1; i <= 6; i++)
            {
                CameraIdList.Add(new ObservableCameraIdList { CameraId = i, CameraName = virtualCameras?.FirstOrDefault(v => v.Id == i)?.CameraName ?? string.Empty });
            }
            // Id 0 is the last entry and renders as an empty string, giving a blank choice for a
            // camera with no virtual camera.
            CameraIdList.Add(new ObservableCameraIdList { CameraId = 0} );

            DeviceType = ConvertConnectionDeviceTypeToString(src.DeviceType?.Type);
            // A camera with no virtual camera id selects the blank id-0 entry.
            CurrentCameraId = src.VirtualCameraId ?? 0;
            TotalRegistrations = string.Empty;
            SubDeviceConnectionState = src.SubDeviceConnectionInformation?.ConnectionState;
            // The pose device button is shown only when the sub-device state is exactly Connected;
            // null, Standby and the rest hide it.
            CanShowPoseDeviceButton = SubDeviceConnectionState == CameraConnectionState.Connected;
            _isCameraGuest = src.CameraConnectionInformation?.IsGuest ?? false;
            // CameraPort still returns the field initializer here, so a missing port number
            // becomes 80.
            _cameraPort = src.CameraConnectionInformation?.PortNo ?? CameraPort;
            _cameraUsername = src.CameraConnectionInformation?.UserName ?? string.Empty;
            _cameraPassword = src.CameraConnectionInformation?.Password ?? string.Empty;
            _position = src.Position;
            _orientation = src.Orientation;
            _deduplicateAction = deduplicateAction;
        }

        private readonly IStore<State> _store;
        private readonly IDialogService _dialogService;

        private string _cameraNo;
        private string _macAddress;
        private string _state;
        private string _cameraIPv4Address;
        private string _modelName;
        private string _virtualCameraName;
        private string _totalRegistrations;
        /// <summary>
        /// True between the combo box opening and a selection arriving; store updates in that
        /// window keep the user's pending choice.
        /// </summary>
        private bool _cameraIdSelecting = false;
        /// <summary>
        /// Always holds seven entries after construction or a rebuild: ids 1 to 6, then 0.
        /// </summary>
        private ObservableCollection<ObservableCameraIdList> _cameraIdList = new();
        private int _currentCameraID;
        private string _deviceType;
        private DelegateCommand? _onCameraIdComboBoxOpend;
        private DelegateCommand<int?>? _onCameraIdSelectionChanged;
        private DelegateCommand? _onPoseDeviceButtonClicked;
        private bool _isSelected;
        private bool _canShowPoseDeviceButton;
        private CameraConnectionState? _subDeviceConnectionState;
        private bool _isCameraGuest;
        private int _cameraPort = 80;
        private string _cameraUsername;
        private string _cameraPassword;
        private Position? _position;
        private Orientation? _orientation;
        /// <summary>
        /// Called with this row after the user picks a different virtual camera id.
        /// </summary>
        private readonly Action<ObservableCamera>? _deduplicateAction;

        private DelegateCommand<Uri>? _onAddressClicked;

        #region プロパティ

        public string CameraNo
        {
            get { return _cameraNo; }
            set { SetProperty(ref _cameraNo, value); }
        }
        public string CameraIPv4Address
        {
            get { return _cameraIPv4Address; }
            set { SetProperty(ref _cameraIPv4Address, value); }
        }
        public string State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }
        public string MacAddress
        {
            get { return _macAddress; }
            set { SetProperty(ref _macAddress, value); }
        }
        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value); }
        }
        public string VirtualCameraName
        {
            get { return _virtualCameraName; }
            set { SetProperty(ref _virtualCameraName, value); }
        }
        public string DeviceType
        {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value); }
        }
        public ObservableCollection<ObservableCameraIdList> CameraIdList
        {
            get { return _cameraIdList; }
            set { SetProperty(ref _cameraIdList, value); }
        }
        public int CurrentCameraId
        {
            get { return _currentCameraID; }
            set { SetProperty(ref _currentCameraID, value); }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public bool IsCameraGuest
        {
            get { return _isCameraGuest; }
            set { SetProperty(ref _isCameraGuest, value); }
        }
        public int CameraPort
        {
            get => _cameraPort;
            set => SetProperty(ref _cameraPort, value);
        }
        public string CameraUserName
        {
            get { return _cameraUsername; }
            set { SetProperty(ref _cameraUsername, value); }
        }
        public string CameraPassword
        {
            get { return _cameraPassword; }
            set { SetProperty(ref _cameraPassword, value); }
        }

        public CameraConnectionState? SubDeviceConnectionState
        {
            get { return _subDeviceConnectionState; }
            set { SetProperty(ref _subDeviceConnectionState, value); }
        }

        public bool CanShowPoseDeviceButton
        {
            get { return _canShowPoseDeviceButton; }
            set { SetProperty(ref _canShowPoseDeviceButton, value); }
        }

        public Position? Position
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        public Orientation? Orientation
        {
            get => _orientation;
            set => SetProperty(ref _orientation, value);
        }

        public string TotalRegistrations
        {
            get { return _totalRegistrations; }
            set { SetProperty(ref _totalRegistrations, value); }
        }

        /// <summary>
        /// ダイアログタイトル
        /// </summary>
        public string Title { get { return Resources.import; } }

        /// <summary>
        /// ダイアログクローズ要求時のイベント
        /// </summary>
        public event Action<IDialogResult>? RequestClose;

        /// <summary>
        /// The command's Uri argument is never used; OpenSettingPage builds its target from this
        /// row's address and port instead.
        /// </summary>
        public DelegateCommand<Uri> OnAddressClicked => _onAddressClicked ??= new DelegateCommand<Uri>(OpenSettingPage, _ => true);
        public DelegateCommand OnCameraIdComboBoxOpend => _onCameraIdComboBoxOpend ??= new DelegateCommand(CameraIdComboBoxOpend);
        public DelegateCommand<int?> OnCameraIdSelectionChanged => _onCameraIdSelectionChanged ??= new DelegateCommand<int?>((id) => ChangeCurrentCameraId(id));
        public DelegateCommand OnPoseDeviceButtonClicked => _onPoseDeviceButtonClicked ??= new DelegateCommand(ExecutePoseDeviceInfoDialog);
        #endregion

        #region メソッド

        /// <summary>
        /// Closing is never refused, and the open and close hooks below do nothing.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

        }

        /// <summary>
        /// カメラ一覧データを更新
        /// </summary>
        /// <param name="camera">カメラ一覧データ</param>
        public void UpdateCameraData(Models.States.Camera camera)
        {
            // Unlike the constructor, both halves go through the same converter, and the result is
            // the same: null on either side becomes the not-connected text.
            var state0 = ConvertCameraConnectionStateToString(camera.CameraConnectionInformation?.ConnectionState);
            var state1 = ConvertCameraConnectionStateToString(camera.SubDeviceConnectionInformation?.ConnectionState);
            CameraIPv4Address = camera.CameraConnectionInformation?.Address?.V4 ?? string.Empty;
            State = state0 + "/" + state1;
            MacAddress = string.IsNullOrEmpty(camera.CameraConnectionInformation?.MacAddress) ? Resources.notConnectedSystem : camera.CameraConnectionInformation.MacAddress;
            ModelName = string.IsNullOrEmpty(camera.CameraConnectionInformation?.ModelName) ? Resources.notConnectedSystem : camera.CameraConnectionInformation.ModelName;
            DeviceType = ConvertConnectionDeviceTypeToString(camera.DeviceType?.Type);
            // Skipped while a selection is in progress, so a refresh from the store cannot undo an
            // id the user is choosing.
            if (!_cameraIdSelecting)
            {
                CurrentCameraId = camera.VirtualCameraId ?? 0;
            }
            var virtualCameraSetting = _store.GetState().VirtualCameraSettingState;
            // Uses CurrentCameraId rather than the record's id, so during a selection the name
            // follows the user's pending choice.
            string displayName = virtualCameraSetting.VirtualCameraList?.FirstOrDefault(v => v.Id == CurrentCameraId)?.CameraName
                                 ?? Resources.notConnectedSystem;
            VirtualCameraName = displayName;
            SubDeviceConnectionState = camera.SubDeviceConnectionInformation?.ConnectionState;
            CanShowPoseDeviceButton = SubDeviceConnectionState == CameraConnectionState.Connected;
            _isCameraGuest = camera.CameraConnectionInformation?.IsGuest ?? false;
            // A missing port keeps the current port rather than falling back to 80.
            CameraPort = camera.CameraConnectionInformation?.PortNo ?? CameraPort;
            // Unlike the constructor, a missing user name or password stores null here rather than
            // an empty string.
            CameraUserName = camera.CameraConnectionInformation?.UserName;
            CameraPassword = camera.CameraConnectionInformation?.Password;
            Position = camera.Position;
            Orientation = camera.Orientation;
        }

        /// <summary>
        /// バーチャルカメラ一覧データを更新
        /// </summary>
        /// <param name="virtualCameras">バーチャルカメラ一覧データ</param>
        public void UpdateVirtualCameraData(List<VirtualCamera>? virtualCameras)
        {
            // A null list leaves the choices and selected id unchanged.
            if (virtualCameras is null) return;

            if (!_cameraIdSelecting)
            {
                var isChanged = false;

                // Compares each offered entry with the new names; an id absent from the list
                // counts as an empty name, so the id-0 entry never differs. Duplicate ids in
                // virtualCameras make SingleOrDefault throw.
                foreach(var cameraIdEntry in CameraIdList)
                {
                    if (cameraIdEntry.CameraName != (virtualCameras.SingleOrDefault( v => v.Id == cameraIdEntry.CameraId)?.CameraName?? string.Empty))
                    {
                        isChanged = true;
                        break;
                    }
                }

                if (isChanged)
                {
                    // The selected id is saved because clearing the bound list can push a new
                    // selection back into CurrentCameraId.
                    var currentCameraId = CurrentCameraId;
                    CameraIdList.Clear();
                    for (int i = 1; i <= 6; i++)
                    {
                        CameraIdList.Add(new ObservableCameraIdList { CameraId = i, CameraName = virtualCameras?.FirstOrDefault(v => v.Id == i)?.CameraName ?? string.Empty });
                    }
                    // Rebuilds in the same order as the constructor so the blank id-0 entry stays
                    // last.
                    CameraIdList.Add(new ObservableCameraIdList { CameraId = 0, CameraName = string.Empty });
                    // SetProperty raises no notification when the value is unchanged, so the
                    // detour through -1 makes the restored id notify the view again.
                    CurrentCameraId = -1; // 一旦-1に設定しなければバーチャルカメラの名前が変更されない
                    CurrentCameraId = currentCameraId;
                    // Here the name comes from the list passed in; no match, for example id 0,
                    // gives the not-connected text.
                    VirtualCameraName = virtualCameras?.FirstOrDefault(v => v.Id == CurrentCameraId)?.CameraName ?? Resources.notConnectedSystem;
                }
            }
        }

        /// <summary>
        /// カメラ一覧で選択されているカメラを削除
        /// </summary>
        public void RemoveCameraData()
        {
            CameraIPv4Address = string.Empty;
            State = Resources.notConnectedSystem + "/" + Resources.notConnectedSystem;
            MacAddress = Resources.notConnectedSystem;
            ModelName = Resources.notConnectedSystem;
            VirtualCameraName = Resources.notConnectedSystem;
            DeviceType = Resources.notConnectedSystem;
            CurrentCameraId = 0;
            SubDeviceConnectionState = null;
            CanShowPoseDeviceButton = false;
            IsCameraGuest = false;
            CameraPort = 80;
            CameraUserName = string.Empty;
            CameraPassword = string.Empty;
            Position = null;
            Orientation = null;
        }

        public void CameraIdComboBoxOpend()
        {
            // Starts the selection window that UpdateCameraData and UpdateVirtualCameraData
            // respect.
            _cameraIdSelecting = true;
        }

        public void ChangeCurrentCameraId(int? id)
        {
            // The flag is cleared first, so the refresh at the end always runs, even if the
            // selection was cancelled or unchanged.
            _cameraIdSelecting = false;
            // A null id or the current id changes nothing and skips the deduplicate callback; e.g.
            // choosing 3 while 2 is selected sets 3, then invokes the callback.
            if (id.HasValue && id.Value != CurrentCameraId)
            {
                CurrentCameraId = id.Value;
                _deduplicateAction?.Invoke(this);
            }
            // Pulls names from McoState so that any updates skipped while the combo box was open
            // are applied now.
            UpdateVirtualCameraData(_store.GetState().McoState.VirtualCameras);
        }

        /// <summary>
        /// CONNECTION STATE列の列にあるカメラとサブデバイスそれぞれの接続状態を表す文字を返す
        /// </summary>
        /// <param name="state">CameraConnectionState</param>
        /// <returns>接続状態を表す文字</returns>
        public string ConvertCameraConnectionStateToString(CameraConnectionState? state)
        {
            // Disconnected is shown as the unconnectable text, while null or any unlisted state
            // shows the not-connected text.
            if (state is not null)
            {
                switch(state)
                {
                    case CameraConnectionState.Connected:
                        return Resources.connected;
                    case CameraConnectionState.Standby:
                        return Resources.standby;
                    case CameraConnectionState.Disconnected:
                        return Resources.unconnectable;
                    case CameraConnectionState.Unauthorized:
                        return Resources.requiredAuthentication;
                    default:
                        return Resources.notConnectedSystem;
                }
            }
            else
            {
                return Resources.notConnectedSystem;
            }
        }

        /// <summary>
        /// None, null and undefined values all map to the not-connected text, so a camera of no
        /// known type reads the same as an absent one.
        /// </summary>
        public string ConvertConnectionDeviceTypeToString(ConnectionDeviceType? type)
        {
            if (type is not null)
            {
                switch (type)
                {
                    case ConnectionDeviceType.None:
                        return Resources.notConnectedSystem;
                    case ConnectionDeviceType.REMOTE_CAMERA:
                        return Resources.remoteCamera;
                    case ConnectionDeviceType.CEOS:
                        return Resources.ceos;
                    case ConnectionDeviceType.VIDEO_CAMERA:
                        return Resources.videoCamera;
                    case ConnectionDeviceType.SYSTEM_CAMERA:
                        return Resources.systemCamera;
                    default:
                        return Resources.notConnectedSystem;
                }
            }
            else
            {
                return Resources.notConnectedSystem;
            }
        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        /// <param name="isOK">OKの場合はそのまま処理、NGの場合は処理中止</param>
        private void CloseDialog(bool isOK = true)
        {
            // Raises RequestClose with OK when isOK is true and Cancel otherwise; nothing happens
            // if no handler is attached.
            RequestClose?.Invoke(new DialogResult(isOK ? ButtonResult.OK : ButtonResult.Cancel));
        }

        private void OpenSettingPage(Uri uri)
        {
            // The link always targets plain HTTP on this row's current address and port, e.g. port
            // 8080 becomes "8080".
            _store.Dispatch(new SettingPageLinkClickedAction { IPv4Address = CameraIPv4Address, IsSsl = false, Port = CameraPort.ToString() });
        }

        private void ExecutePoseDeviceInfoDialog()
        {
            // Opens the dialog registered under that name with no parameters and ignores its
            // result.
            _dialogService.ShowDialog("PoseDeviceInfoDialog");
        }

        // MacAddressを数値2桁ごとにコロンで区切り、小文字とする
        private string ConvertMacAddressForDisplay(string macAddress)
        {
            // Splits into chunks of at most two characters, so "AABBCCDDEEFF" becomes
            // "aa:bb:cc:dd:ee:ff"; an odd-length input ends with a one-character chunk, and an
            // empty input gives an empty string.
            var array = Regex.Matches(macAddress, ".{1,2}").Cast<Match>().Select(m => m.Value).ToArray();
            return string.Join(":", array).ToLower();
        }

        #endregion
    }

    /// <summary>
    /// One choice in the virtual-camera combo box; its properties are plain auto-properties and
    /// raise no change notifications.
    /// </summary>
    public class ObservableCameraIdList : BindableBase
    {
        public int CameraId { get; set; }
        public string CameraName { get; set; } = string.Empty;
        /// <summary>
        /// Exposes ToString as a bindable property so the view shows the same text as the entry's
        /// string form.
        /// </summary>
        public string DisplayString => ToString();
        public override string ToString()
        {
            // Id 0 renders as an empty string; any other id renders as "#" plus the id, a
            // full-width colon and the name, e.g. "#2：Stage".
            return CameraId != 0? $"#{CameraId}：{CameraName}" : string.Empty;
        }
    }

    /// <summary>
    /// Display wrapper for a device type value; unlike the camera row's converter, it renders None
    /// and unknown values as empty strings rather than the not-connected text.
    /// </summary>
    public class ObservableDeviceType : BindableBase
    {
        public ConnectionDeviceType Value { get; set; }
        public override string ToString()
        {
            // A value cast from an undefined number fails this check and renders as an empty
            // string before the switch is reached.
            if (!Enum.IsDefined(typeof(ConnectionDeviceType), Value))
            {
                return String.Empty;
            }

            return ConnectionDeviceTypeToString(Value);
        }

        private string ConnectionDeviceTypeToString(ConnectionDeviceType type)
        {
            // Every defined type except None maps to its resource text; the discard arm also
            // yields an empty string.
            return type switch
            {
                ConnectionDeviceType.None => String.Empty,
                ConnectionDeviceType.REMOTE_CAMERA => Resources.remoteCamera,
                ConnectionDeviceType.CEOS => Resources.ceos,
                ConnectionDeviceType.VIDEO_CAMERA => Resources.videoCamera,
                ConnectionDeviceType.SYSTEM_CAMERA => Resources.systemCamera,
                _ => String.Empty
            };
        }
    }
}
