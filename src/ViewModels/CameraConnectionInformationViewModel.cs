/*
 * Backs a Prism dialog that edits one camera's device type, connection settings and 3D position,
 * and on save returns the edited camera as a "camera" dialog parameter. OnDialogOpened loads the
 * caller's parameters. It then decides whether the guest checkbox, the credentials and the
 * connection block are shown or enabled, based on the device type and on whether the dialog came
 * from device camera settings. Position is held as whole centimetres in _xCm, _yCm and _zCm. The
 * X, Y and Z text fields only display those values in the store's current display unit, and they
 * are parsed back when a field loses focus or the unit changes. Every editable setter reruns
 * UpdateSaveButtonEnable, and saving first checks the store's camera lists for the same address
 * and port.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Common;
using static RoleSettingApp.Interactions.UseBehaviorSelector;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// Implements IDialogAware, so the dialog service calls OnDialogOpened with the caller's
    /// parameters and listens to RequestClose for the result; _isDialogActive limits the
    /// constructor's store subscription to the span between opening and closing.
    /// </summary>
    public class CameraConnectionInformationViewModel : BindableBase, IDialogAware
    {
        /************************/
        //　パブリック イベント　//
        /************************/
        public event Action<IDialogResult> RequestClose;


        /********************/
        //　その他プロパティ　//
        /********************/
        public bool IsConnectionDeviceTypeVisible
        {
            get { return _isConnectionDeviceTypeVisible; }
            set { SetProperty(ref _isConnectionDeviceTypeVisible, value); }
        }

        /// <summary>
        /// Shown only when opened from device camera settings and the device type is not
        /// REMOTE_CAMERA; see UpdateGuestCheckboxVisible.
        /// </summary>
        public bool IsCameraGuestCheckboxVisible
        {
            get { return _isCameraGuestCheckboxVisible; }
            set { SetProperty(ref _isCameraGuestCheckboxVisible, value); }
        }

        /// <summary>
        /// Always the inverse of IsCameraGuestCheckboxVisible; when true, the guest flag no longer
        /// disables the user name and password fields and no longer blanks them on save.
        /// </summary>
        public bool IsCameraGuestCheckboxNotVisible
        {
            get { return _isCameraGuestCheckboxNotVisible; }
            set { SetProperty(ref _isCameraGuestCheckboxNotVisible, value); }
        }

        /// <summary>
        /// False only for SYSTEM_CAMERA; in that case the saved camera gets an empty
        /// ConnectionInformation, and in the device camera path the duplicate address check is
        /// skipped.
        /// </summary>
        public bool IsCameraConnectionSettingsVisible
        {
            get { return _isCameraConnectionSettingsVisible; }
            set { SetProperty(ref _isCameraConnectionSettingsVisible, value); }
        }

        public ObservableCollection<ObservableDeviceType> DeviceTypeList 
        { 
            get => _deviceTypeList; 
            set => SetProperty(ref _deviceTypeList, value); 
        }
        public ConnectionDeviceType? CurrentDeviceType 
        { 
            get => _currentDeviceType; 
            set => SetProperty(ref _currentDeviceType, value); 
        }

        /// <summary>
        /// Excludes the edited camera from its own list in CheckDuplicateIP and is returned
        /// unchanged as the edited camera's Id.
        /// </summary>
        public int CameraId
        {
            get { return _cameraId; }
            set { SetProperty(ref _cameraId, value); }
        }

        /// <summary>
        /// The address, credential, guest and port setters each rerun UpdateSaveButtonEnable, so
        /// the save rule follows every change bound to them.
        /// </summary>
        public string CameraIPv4Address
        {
            get { return _cameraIPv4Address; }
            set 
            {
                SetProperty(ref _cameraIPv4Address, value);
                UpdateSaveButtonEnable();
            }
        }

        public bool IsCameraUserNameEnabled
        {
            get { return _isCameraUserNameEnabled; }
            set { SetProperty(ref _isCameraUserNameEnabled, value); }
        }

        public string CameraUserName
        {
            get { return _cameraUserName; }
            set
            {
                SetProperty(ref _cameraUserName, value);
                UpdateSaveButtonEnable();
            }
        }

        public bool IsCameraPasswordEnabled
        {
            get { return _isCameraPasswordEnabled; }
            set { SetProperty(ref _isCameraPasswordEnabled, value); }
        }

        public string CameraPassword
        {
            get { return _cameraPassword; }
            set
            {
                SetProperty(ref _cameraPassword, value);
                UpdateSaveButtonEnable();
            }
        }

        /// <summary>
        /// Checking guest disables both credential fields while the checkbox is visible, and a
        /// checked guest flag alone satisfies the credential part of the save rule.
        /// </summary>
        public bool IsCameraGuest
        {
            get { return _isCameraGuest; }
            set 
            {
                SetProperty(ref _isCameraGuest, value);
                UpdateUserPasswordEnabled();
                UpdateSaveButtonEnable();
            }
        }

        public string CameraPortNoRange
        {
            get { return _cameraPortNoRange; }
            set { SetProperty(ref _cameraPortNoRange, value); }
        }

        /// <summary>
        /// The port is kept as text so partial input can be typed; the error marker appears
        /// whenever CanUsePortNo rejects the text, e.g. "443" or "abc", and is hidden for "80" or
        /// "8080".
        /// </summary>
        public string CameraPortNo
        {
            get { return _cameraPortNo; }
            set 
            { 
                SetProperty(ref _cameraPortNo, value);
                IsCameraPortNoErrorVisible = CanUsePortNo(CameraPortNo) ? Visibility.Collapsed : Visibility.Visible;
                UpdateSaveButtonEnable();
            }
        }

        public Visibility IsCameraPortNoErrorVisible
        {
            get { return _isCameraPortNoErrorVisible; }
            set { SetProperty(ref _isCameraPortNoErrorVisible, value); }
        }

        /// <summary>
        /// Display text in the current unit; the saved value is _xCm, so typed text only reaches
        /// the saved position after CommitCoordinateOnLostFocus or a unit change commits it.
        /// </summary>
        public string XCoordinate
        {
            get { return _xCoordinate; }
            set { SetProperty(ref _xCoordinate, value); }
        }

        public string YCoordinate
        {
            get { return _yCoordinate; }
            set { SetProperty(ref _yCoordinate, value); }
        }

        public string ZCoordinate
        {
            get { return _zCoordinate; }
            set { SetProperty(ref _zCoordinate, value); }
        }

        public DisplayUnit DisplayUnit
        {
            get { return _displayUnit; }
            private set { SetProperty(ref _displayUnit, value); }
        }

        /// <summary>
        /// Zero decimals means every coordinate, range hint and limit is shown as a whole number.
        /// </summary>
        public int CoordinateDecimals => 0;

        public string CoordinateUnitText => DisplayUnit == DisplayUnit.Inch
            ? Resources.unit_inch
            : Resources.unit_centimeters;

        public UseBehaviorType CoordinateXYBehavior => UseBehaviorType.NumericalWithMinus;

        public UseBehaviorType CoordinateZBehavior => UseBehaviorType.Numeric;

        /// <summary>
        /// Limits in the display unit, recomputed by RefreshCoordinateUnitDependentProperties; in
        /// centimetres X and Y run from -5000 to 5000, in inches from -1969 to 1969.
        /// </summary>
        public double XMinValue
        {
            get { return _xMinValue; }
            private set { SetProperty(ref _xMinValue, value); }
        }

        public double XMaxValue
        {
            get { return _xMaxValue; }
            private set { SetProperty(ref _xMaxValue, value); }
        }

        public double YMinValue
        {
            get { return _yMinValue; }
            private set { SetProperty(ref _yMinValue, value); }
        }

        public double YMaxValue
        {
            get { return _yMaxValue; }
            private set { SetProperty(ref _yMaxValue, value); }
        }

        public double ZMinValue
        {
            get { return _zMinValue; }
            private set { SetProperty(ref _zMinValue, value); }
        }

        public double ZMaxValue
        {
            get { return _zMaxValue; }
            private set { SetProperty(ref _zMaxValue, value); }
        }

        /// <summary>
        /// Hint text such as "(-5000 - 5000)"; the Z hint starts at 0 because height is clamped to
        /// 0..5000 cm.
        /// </summary>
        public string CoordinateRangeXY
        {
            get { return _coordinateRangeXY; }
            private set { SetProperty(ref _coordinateRangeXY, value); }
        }

        public string CoordinateRangeZ
        {
            get { return _coordinateRangeZ; }
            private set { SetProperty(ref _coordinateRangeZ, value); }
        }

        /// <summary>
        /// Length of the longer X limit as text, minus sign included: 5 for "-5000" in centimetres
        /// and also 5 for "-1969" in inches.
        /// </summary>
        public int CoordinateMaxLength
        {
            get { return _coordinateMaxLength; }
            private set { SetProperty(ref _coordinateMaxLength, value); }
        }

        /// <summary>
        /// Set only by UpdateSaveButtonEnable, which combines the coordinate commit state with the
        /// connection rules for the current device type.
        /// </summary>
        public bool CanSaveByRule
        {
            get { return _canSaveByRule; }
            private set { SetProperty(ref _canSaveByRule, value); }
        }

        /// <summary>
        /// Each lost-focus command receives its field's text and commits it through
        /// CommitCoordinateOnLostFocus, which clamps the value and rewrites the field in formatted
        /// form.
        /// </summary>
        public DelegateCommand<string> OnXCoordinateLostFocus
            => _onXCoordinateLostFocus ?? (_onXCoordinateLostFocus = new DelegateCommand<string>(text =>
            {
                CommitCoordinateOnLostFocus(CoordinateAxis.X, text);
            }));

        public DelegateCommand<string> OnYCoordinateLostFocus
            => _onYCoordinateLostFocus ?? (_onYCoordinateLostFocus = new DelegateCommand<string>(text =>
            {
                CommitCoordinateOnLostFocus(CoordinateAxis.Y, text);
            }));

        public DelegateCommand<string> OnZCoordinateLostFocus
            => _onZCoordinateLostFocus ?? (_onZCoordinateLostFocus = new DelegateCommand<string>(text =>
            {
                CommitCoordinateOnLostFocus(CoordinateAxis.Z, text);
            }));

        /// <summary>
        /// A device type change recomputes which connection fields are shown before the save rule
        /// is reevaluated, because SYSTEM_CAMERA needs no address or port.
        /// </summary>
        public DelegateCommand<ConnectionDeviceType?> OnDeviceTypeChanged =>
            _onDeviceTypeChanged ?? (_onDeviceTypeChanged = new DelegateCommand<ConnectionDeviceType?>((value)=>
            {
                ChangeConnectionSettingEnabled(value);
                UpdateSaveButtonEnable();
            }));

        public string Title => $"{Resources.cameraAdvancedSettings}";

        public DelegateCommand OnCancelButtonClicked => _onCancelButtonClicked ?? (_onCancelButtonClicked = new DelegateCommand(() => 
        {
            CloseDialog(false);
        }));

        /// <summary>
        /// Save does not close the dialog when the address and port are already taken; a warning
        /// dialog is shown instead and editing continues.
        /// </summary>
        public DelegateCommand OnSaveButtonClicked => _onSaveButtonClicked ?? (_onSaveButtonClicked = new DelegateCommand(() => 
        {
            DispatchCameraSettingEditedCameraResultUpdateAction();
        }));


        /****************/
        //　パブリック　//
        /****************/
        public bool CanCloseDialog()
        {
            // _canCloseDialog is never reassigned after its initializer, so closing is never
            // vetoed.
            return _canCloseDialog;
        }

        public void OnDialogClosed()
        {
            // Clearing the flag stops later display unit changes in the store from reformatting
            // this instance's fields.
            _isDialogActive = false;
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Setting the flag first lets any unit change that arrives while the parameters load
            // be applied.
            _isDialogActive = true;
            // True means an entry of DeviceState.Cameras is being edited and false an entry of
            // OverheadCameras; this decides the duplicate check, the device type visibility and
            // the guest checkbox.
            _fromDeviceCameraSettings = parameters.GetValue<bool>("fromDeviceCameraSettings");
            CameraId = parameters.GetValue<int>("id");
            CurrentDeviceType = parameters.GetValue<ConnectionDeviceType>("deviceType");
            CameraIPv4Address = parameters.GetValue<string>("cameraIpv4Address");
            CameraUserName = parameters.GetValue<string>("cameraUserName");
            CameraPassword = parameters.GetValue<string>("cameraPassword");
            // Each setter here also reruns the save rule against partly loaded state; only the
            // final UpdateSaveButtonEnable call sees the complete picture.
            IsCameraGuest = parameters.GetValue<bool>("isCameraGuest");
            CameraPortNo = parameters.GetValue<string>("cameraPort");
            // A missing position leaves all three centimetre values null, which shows as empty
            // fields.
            var position = parameters.GetValue<Position>("position");
            _xCm = position?.X;
            _yCm = position?.Y;
            _zCm = position?.Z;
            // Runs after the centimetre values are loaded so the fields show them in the current
            // unit; commitInput is false so stale text from a previous opening is not parsed back
            // over the new values.
            UpdateDisplayUnit(_store.GetState().McoState.DisplayUnitSettings.DisplayUnit, commitInput: false);

            // Outside device camera settings, and for None, the type is forced to REMOTE_CAMERA,
            // which hides the guest checkbox and shows the connection settings.
            CurrentDeviceType = _fromDeviceCameraSettings is false || CurrentDeviceType is ConnectionDeviceType.None
                ? ConnectionDeviceType.REMOTE_CAMERA : CurrentDeviceType;
            IsConnectionDeviceTypeVisible = _fromDeviceCameraSettings;

            // Guest checkbox visibility must be set before credential enablement, because
            // UpdateUserPasswordEnabled reads IsCameraGuestCheckboxNotVisible.
            UpdateGuestCheckboxVisible();

            UpdateUserPasswordEnabled();

            // Recomputes connection visibility for the final type and repeats the two updates
            // above for it.
            ChangeConnectionSettingEnabled(CurrentDeviceType);

            UpdateSaveButtonEnable();
        }

        /********************/
        //　プライベート　　//
        /********************/
        private readonly Redux.IStore<State> _store;
        private IDialogService _dialogService;
        private ObservableCollection<ObservableDeviceType> _deviceTypeList = new ObservableCollection<ObservableDeviceType>();
        private bool _isConnectionDeviceTypeVisible;
        private bool _isCameraGuestCheckboxVisible;
        private bool _isCameraGuestCheckboxNotVisible;
        private bool _isCameraConnectionSettingsVisible;
        private int _cameraId;
        private string _cameraIPv4Address = string.Empty;
        private bool _isCameraUserNameEnabled = true;
        private string _cameraUserName = string.Empty;
        private bool _isCameraPasswordEnabled = true;
        private string _cameraPassword = string.Empty;
        private DelegateCommand<ConnectionDeviceType?> _onDeviceTypeChanged;
        private ConnectionDeviceType? _currentDeviceType;
        private bool _isCameraGuest;
        private string _cameraPortNoRange = Resources.portNoRangeHttp;
        /// <summary>
        /// The default port text "80" is accepted by CanUsePortNo.
        /// </summary>
        private string _cameraPortNo = 80.ToString();
        private Visibility _isCameraPortNoErrorVisible = Visibility.Collapsed;
        private bool _canCloseDialog = true;
        private DelegateCommand _onSaveButtonClicked;
        private DelegateCommand _onCancelButtonClicked;
        private bool _isDialogActive;
        private DisplayUnit _displayUnit;
        /// <summary>
        /// Canonical position in whole centimetres, with null meaning the axis is unset; these
        /// values, not the text fields, go into the saved Position.
        /// </summary>
        private int? _xCm;
        private int? _yCm;
        private int? _zCm;
        /// <summary>
        /// Set while code writes coordinate text, so lost-focus commits raised by those writes are
        /// ignored instead of reparsing the formatted text.
        /// </summary>
        private bool _isUpdatingCoordinates;
        private string _xCoordinate = string.Empty;
        private string _yCoordinate = string.Empty;
        private string _zCoordinate = string.Empty;
        private double _xMinValue = -5000d;
        private double _xMaxValue = 5000d;
        private double _yMinValue = -5000d;
        private double _yMaxValue = 5000d;
        private double _zMinValue;
        private double _zMaxValue = 5000d;
        private string _coordinateRangeXY = string.Empty;
        private string _coordinateRangeZ = string.Empty;
        private int _coordinateMaxLength = 5;
        private bool _canSaveByRule;
        /// <summary>
        /// Stays true until OnDialogOpened reads the caller's flag.
        /// </summary>
        private bool _fromDeviceCameraSettings = true;
        private DelegateCommand<string> _onXCoordinateLostFocus;
        private DelegateCommand<string> _onYCoordinateLostFocus;
        private DelegateCommand<string> _onZCoordinateLostFocus;

        public CameraConnectionInformationViewModel(IStore<State> store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;
            _deviceTypeList = GetDeviceTypeList();
            // DistinctUntilChanged passes only states whose display unit differs from the previous
            // one, so other store updates do not reformat the fields.
            _store
                .DistinctUntilChanged(state => state.McoState.DisplayUnitSettings.DisplayUnit)
                .Subscribe(state =>
                {
                    if (!_isDialogActive)
                    {
                        return;
                    }

                    // With commitInput true, committed text is first read under the old unit and
                    // only then redrawn in the new one.
                    UpdateDisplayUnit(state.McoState.DisplayUnitSettings.DisplayUnit, commitInput: true);
                });
            // Computes the ranges and unit text up front so the bindings have values before any
            // dialog opens.
            UpdateDisplayUnit(_store.GetState().McoState.DisplayUnitSettings.DisplayUnit, commitInput: false);
        }

        private bool CanUsePortNo(string portNo)
        {
            // TryParse leaves port at 0 for empty or unparseable text, which the range test
            // rejects; a valid port is exactly 80 or 1024 to 65535, so 443 fails.
            int.TryParse(portNo, out var port);
            return port == 80 || (port >= 1024 && port <= 65535);
        }

        private void UpdateUserPasswordEnabled()
        {
            // The fields are disabled only when guest is checked and its checkbox is shown; with
            // the checkbox hidden, a true IsCameraGuest leaves them editable.
            IsCameraUserNameEnabled = IsCameraGuest is false || IsCameraGuestCheckboxNotVisible;
            IsCameraPasswordEnabled = IsCameraGuest is false || IsCameraGuestCheckboxNotVisible;
        }

        private void CloseDialog(bool isOK = true)
        {
            // Cancel passes false and closes with ButtonResult.None and no parameters; a saved
            // result goes through DispatchCameraSettingEditedCameraResultUpdateAction instead.
            RequestClose?.Invoke(new DialogResult(isOK ? ButtonResult.OK : ButtonResult.None));
        }

        private void DispatchCameraSettingEditedCameraResultUpdateAction()
        {
            // A duplicate means the same IPv4 text and port as another camera in the store; see
            // CheckDuplicateIP.
            if (CheckDuplicateIP())
            {
                _dialogService.ShowDialog("MessageDialog", new DialogParameters()
                {
                    { "message", Resources.err_registeredDestinationAddress },
                    { "message-type", MessageType.Warning },
                    { "button-type", MessageButtonType.Ok },
                }, r => { });
                return;
            }

            // A null device type becomes the enum's default value.
            var deviceType = new DeviceType() { Type = CurrentDeviceType.GetValueOrDefault() };
            var ipAddress = new IpAddress() { V4 = CameraIPv4Address };
            // For types that show connection settings, the guest flag is saved only when its
            // checkbox is visible, and credentials are blanked only when guest applies; int.Parse
            // depends on UpdateSaveButtonEnable having required a port that CanUsePortNo accepts
            // for these types.
            var connectionInformation = IsCameraConnectionSettingsVisible
                ? new ConnectionInformation()
                {
                    Address = ipAddress,
                    IsGuest = IsCameraGuestCheckboxVisible ? IsCameraGuest : false,
                    PortNo = int.Parse(CameraPortNo),
                    UserName = IsCameraGuest is false || IsCameraGuestCheckboxNotVisible
                               ? CameraUserName : string.Empty,
                    Password = IsCameraGuest is false || IsCameraGuestCheckboxNotVisible
                               ? CameraPassword : string.Empty,
                }
                : null;
            // Built from the committed centimetre values, so text still being typed in a
            // coordinate field is not saved.
            var position = new Position() { X = _xCm, Y = _yCm, Z = _zCm };

            var editedCamera = new DeviceCameraSettingsEditedCamera()
                               {
                                   Id = CameraId,
                                   DeviceType = deviceType,
                                   CameraConnectionInformation = connectionInformation ?? new ConnectionInformation(),
                                   Position = position,
                               };
            var parameter = new DialogParameters()
                            {
                                {"camera",editedCamera}
                            };

            // Returns OK with the edited camera under the "camera" key for the caller's dialog
            // callback.
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, parameter));
        }

        private bool HasSameAddressAndPort(ConnectionInformation info)
        {
            if (info is null)
            {
                return false;
            }

            // An unparseable port never matches; addresses are compared as plain strings, so two
            // different spellings of one address do not count as the same.
            if (int.TryParse(CameraPortNo, out var port))
            {
                return info.Address?.V4 == CameraIPv4Address && info.PortNo == port;
            }

            return false;
        }

        /// <summary>
        /// Editing a regular camera excludes it by Id from Cameras but compares it against every
        /// overhead camera; editing an overhead camera does the reverse. Ids are compared only
        /// within the edited camera's own list, so an entry in the other list with the same Id
        /// still counts as a duplicate.
        /// </summary>
        private bool CheckDuplicateIP()
        {
            var deviceState = _store.GetState().DeviceState;
            if (_fromDeviceCameraSettings)
            {
                // A SYSTEM_CAMERA in device camera settings has no address that could collide, so
                // the check passes.
                if (IsCameraConnectionSettingsVisible is false)
                {
                    return false;
                }

                return deviceState.Cameras.Any(c => HasSameAddressAndPort(c.CameraConnectionInformation) && c.Id != _cameraId)
                       || deviceState.OverheadCameras.Any(c => HasSameAddressAndPort(c.CameraConnectionInformation));
            }

            return deviceState.OverheadCameras.Any(c => HasSameAddressAndPort(c.CameraConnectionInformation) && c.Id != _cameraId)
                   || deviceState.Cameras.Any(c => HasSameAddressAndPort(c.CameraConnectionInformation));
        }

        private void UpdateGuestCheckboxVisible()
        {
            // Outside device camera settings the checkbox is always hidden, which keeps the
            // credential fields enabled.
            if (!_fromDeviceCameraSettings)
            {
                IsCameraGuestCheckboxVisible = false;
            }
            else
            {
                // Only REMOTE_CAMERA hides the checkbox; every other value, including unlisted
                // ones, shows it.
                IsCameraGuestCheckboxVisible = CurrentDeviceType switch
                {
                    ConnectionDeviceType.None => true,
                    ConnectionDeviceType.REMOTE_CAMERA => false,
                    ConnectionDeviceType.CEOS => true,
                    ConnectionDeviceType.VIDEO_CAMERA => true,
                    ConnectionDeviceType.SYSTEM_CAMERA => true,
                    _ => true
                };
            }

            IsCameraGuestCheckboxNotVisible = IsCameraGuestCheckboxVisible is false;
        }

        private void ChangeConnectionSettingEnabled(ConnectionDeviceType? type)
        {
            // Only SYSTEM_CAMERA hides the connection block.
            IsCameraConnectionSettingsVisible = type switch
            {
                ConnectionDeviceType.None => true,
                ConnectionDeviceType.REMOTE_CAMERA => true,
                ConnectionDeviceType.CEOS => true,
                ConnectionDeviceType.VIDEO_CAMERA => true,
                ConnectionDeviceType.SYSTEM_CAMERA => false,
                _ => true
            };
            // UpdateGuestCheckboxVisible reads CurrentDeviceType rather than the type passed to
            // this method.
            UpdateGuestCheckboxVisible();
            UpdateUserPasswordEnabled();
        }

        private ObservableCollection<ObservableDeviceType> GetDeviceTypeList()
        {
            // Lists every enum value except the one equal to 0, each wrapped for binding.
            return new (Enum.GetValues(typeof(ConnectionDeviceType))
                .Cast<ConnectionDeviceType>()
                .Where(n => n != 0)
                .Select(n => new ObservableDeviceType() { Value = n }));
        }

        /// <summary>
        /// Blank text clears the axis, and unparseable text leaves the stored value unchanged; any
        /// other text is converted to centimetres, clamped, stored and written back formatted.
        /// </summary>
        private void CommitCoordinateOnLostFocus(CoordinateAxis axis, string? text)
        {
            if (_isUpdatingCoordinates)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                SetInternalCm(axis, null);
                return;
            }

            // TryParseCoordinateToCm returns null only for blank text, which is handled above, so
            // this test matters only for a failed parse.
            if (!TryParseCoordinateToCm(text, out var cm) || cm is null)
            {
                return;
            }

            double candidateCm = cm.Value;
            // Clamping happens in centimetres after conversion: an X of 6000 becomes 5000 and a Z
            // of -20 becomes 0.
            var clamped = ClampToRange(axis, candidateCm);
            SetInternalCm(axis, clamped);

            // The guard keeps the text write below from feeding back into another commit.
            _isUpdatingCoordinates = true;
            try
            {
                switch (axis)
                {
                    case CoordinateAxis.X:
                        XCoordinate = FormatCoordinateFromCm(_xCm);
                        break;

                    case CoordinateAxis.Y:
                        YCoordinate = FormatCoordinateFromCm(_yCm);
                        break;

                    case CoordinateAxis.Z:
                        ZCoordinate = FormatCoordinateFromCm(_zCm);
                        break;
                }
            }
            finally
            {
                _isUpdatingCoordinates = false;
            }

            // Runs even when the stored value did not change, because the field may have been
            // empty before.
            UpdateSaveButtonEnable();
        }

        /// <summary>
        /// Writes a single axis; any value other than X, Y or Z changes nothing.
        /// </summary>
        private void SetInternalCm(CoordinateAxis axis, int? cm)
        {
            switch (axis)
            {
                case CoordinateAxis.X:
                    if (_xCm != cm)
                    {
                        _xCm = cm;
                    }

                    break;

                case CoordinateAxis.Y:
                    if (_yCm != cm)
                    {
                        _yCm = cm;
                    }

                    break;

                case CoordinateAxis.Z:
                    if (_zCm != cm)
                    {
                        _zCm = cm;
                    }

                    break;
            }
        }

        private void UpdateDisplayUnit(DisplayUnit unit, bool commitInput)
        {
            // The commit runs before DisplayUnit changes, because parsing and formatting both use
            // the current unit.
            if (commitInput)
            {
                CommitCoordinateTextToInternalCmIfCommitted();
            }

            DisplayUnit = unit;
            RefreshCoordinateUnitDependentProperties();
            _isUpdatingCoordinates = true;
            try
            {
                XCoordinate = FormatCoordinateFromCm(_xCm);
                YCoordinate = FormatCoordinateFromCm(_yCm);
                ZCoordinate = FormatCoordinateFromCm(_zCm);
            }
            finally
            {
                _isUpdatingCoordinates = false;
            }
        }

        /// <summary>
        /// Text is kept only if it reformats to exactly itself, meaning it matches what a commit
        /// would have written. Text with a fraction or extra characters is skipped and that axis
        /// keeps its earlier centimetre value, while blank text clears it.
        /// </summary>
        private void CommitCoordinateTextToInternalCmIfCommitted()
        {
            if (!string.IsNullOrWhiteSpace(XCoordinate)
                && TryParseCoordinateToCm(XCoordinate, out var xCm)
                && string.Equals(XCoordinate, FormatCoordinateFromCm(xCm), StringComparison.Ordinal))
            {
                _xCm = xCm;
            }
            else if (string.IsNullOrWhiteSpace(XCoordinate))
            {
                _xCm = null;
            }

            if (!string.IsNullOrWhiteSpace(YCoordinate)
                && TryParseCoordinateToCm(YCoordinate, out var yCm)
                && string.Equals(YCoordinate, FormatCoordinateFromCm(yCm), StringComparison.Ordinal))
            {
                _yCm = yCm;
            }
            else if (string.IsNullOrWhiteSpace(YCoordinate))
            {
                _yCm = null;
            }

            if (!string.IsNullOrWhiteSpace(ZCoordinate)
                && TryParseCoordinateToCm(ZCoordinate, out var zCm)
                && string.Equals(ZCoordinate, FormatCoordinateFromCm(zCm), StringComparison.Ordinal))
            {
                _zCm = zCm;
            }
            else if (string.IsNullOrWhiteSpace(ZCoordinate))
            {
                _zCm = null;
            }
        }

        /// <summary>
        /// Blank text counts as a successful parse to null; other text is read with the current
        /// culture, so separators follow the user's locale.
        /// </summary>
        private bool TryParseCoordinateToCm(string? text, out int? cm)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                cm = null;
                return true;
            }

            if (!decimal.TryParse(
                    text,
                    NumberStyles.Number,
                    CultureInfo.CurrentCulture,
                    out var displayValue))
            {
                cm = null;
                return false;
            }

            cm = CoordinateDisplayToCm(displayValue);
            return true;
        }

        private int CoordinateDisplayToCm(decimal displayValue)
        {
            if (DisplayUnit == DisplayUnit.Inch)
            {
                return DisplayUnitLength.DisplayValueToCm(displayValue, DisplayUnit.Inch);
            }

            // Centimetres round half away from zero: 12.5 becomes 13 and -12.5 becomes -13.
            return (int)decimal.Round(displayValue, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The inverse of TryParseCoordinateToCm for the current unit; null gives an empty field.
        /// </summary>
        private string FormatCoordinateFromCm(int? cm)
        {
            if (cm is null)
            {
                return string.Empty;
            }

            var displayValue = DisplayUnit == DisplayUnit.Inch
                ? DisplayUnitLength.CmToDisplayValue(cm.Value, DisplayUnit.Inch)
                : cm.Value;

            return DisplayUnitLength.Format(displayValue, CoordinateDecimals);
        }

        /// <summary>
        /// Used only for the fixed range limits; in inches, 5000 cm gives about 1968.504, which
        /// rounds to 1969, and -5000 cm gives -1969.
        /// </summary>
        private decimal CmDoubleToCoordinateDisplay(double cm)
        {
            if (DisplayUnit == DisplayUnit.Inch)
            {
                return decimal.Round(
                    (decimal)cm / 2.54m,
                    0,
                    MidpointRounding.AwayFromZero);
            }

            return (decimal)cm;
        }

        private void RefreshCoordinateUnitDependentProperties()
        {
            // These centimetre limits repeat the ones in ClampToRange; changing one set without
            // the other puts the shown range out of step with the clamp.
            var xMin = DisplayUnitLength.RoundToDisplayDecimals(CmDoubleToCoordinateDisplay(-5000d), CoordinateDecimals);
            var xMax = DisplayUnitLength.RoundToDisplayDecimals(CmDoubleToCoordinateDisplay(5000d), CoordinateDecimals);
            var yMin = DisplayUnitLength.RoundToDisplayDecimals(CmDoubleToCoordinateDisplay(-5000d), CoordinateDecimals);
            var yMax = DisplayUnitLength.RoundToDisplayDecimals(CmDoubleToCoordinateDisplay(5000d), CoordinateDecimals);
            var zMin = DisplayUnitLength.RoundToDisplayDecimals(CmDoubleToCoordinateDisplay(0d), CoordinateDecimals);
            var zMax = DisplayUnitLength.RoundToDisplayDecimals(CmDoubleToCoordinateDisplay(5000d), CoordinateDecimals);

            XMinValue = (double)xMin;
            XMaxValue = (double)xMax;
            YMinValue = (double)yMin;
            YMaxValue = (double)yMax;
            ZMinValue = (double)zMin;
            ZMaxValue = (double)zMax;

            CoordinateRangeXY = $"({xMin.ToString($"F{CoordinateDecimals}", CultureInfo.CurrentCulture)} - {xMax.ToString($"F{CoordinateDecimals}", CultureInfo.CurrentCulture)})";
            CoordinateRangeZ = $"({zMin.ToString($"F{CoordinateDecimals}", CultureInfo.CurrentCulture)} - {zMax.ToString($"F{CoordinateDecimals}", CultureInfo.CurrentCulture)})";

            // Uses only the X limits, since the Z limits 0 and 5000 never need more characters
            // than these.
            var maximumText = xMax.ToString($"F{CoordinateDecimals}", CultureInfo.CurrentCulture);
            var minimumText = xMin.ToString($"F{CoordinateDecimals}", CultureInfo.CurrentCulture);
            CoordinateMaxLength = Math.Max(maximumText.Length, minimumText.Length);
        }

        private int ClampToRange(CoordinateAxis axis, double cm)
        {
            double clamped = axis switch
            {
                CoordinateAxis.X => Math.Min(5000d, Math.Max(-5000d, cm)),
                CoordinateAxis.Y => Math.Min(5000d, Math.Max(-5000d, cm)),
                CoordinateAxis.Z => Math.Min(5000d, Math.Max(0d, cm)),
                _ => cm,
            };

            // Rounds half away from zero after clamping, so 12.5 gives 13.
            return (int)Math.Round(clamped, MidpointRounding.AwayFromZero);
        }

        private void UpdateSaveButtonEnable()
        {
            // An axis blocks saving when it has text but no committed centimetre value, e.g. a
            // previously empty field whose typed text failed to parse.
            bool withinRangeX = _xCm is not null || string.IsNullOrEmpty(XCoordinate);
            bool withinRangeY = _yCm is not null || string.IsNullOrEmpty(YCoordinate);
            bool withinRangeZ = _zCm is not null || string.IsNullOrEmpty(ZCoordinate);

            if (!withinRangeX || !withinRangeY || !withinRangeZ)
            {
                CanSaveByRule = false;
                return;
            }

            // SYSTEM_CAMERA skips the address, port and credential checks because it has no
            // connection settings.
            if (CurrentDeviceType is ConnectionDeviceType.SYSTEM_CAMERA)
            {
                CanSaveByRule = true;
            }
            else if (CameraIPv4Address is not { Length: > 0 })
            {
                CanSaveByRule = false;
            }
            else if (!CanUsePortNo(CameraPortNo))
            {
                CanSaveByRule = false;
            }
            else
            {
                // Otherwise saving needs guest mode or both a user name and a password;
                // IsCameraGuest counts here whether or not its checkbox is visible.
                CanSaveByRule = IsCameraGuest || (CameraUserName is {Length: > 0} && CameraPassword is {Length: > 0});
            }
        }
    }
}
