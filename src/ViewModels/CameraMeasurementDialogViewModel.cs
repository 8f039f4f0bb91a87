/*
 * Drives the camera position measurement dialog from the Redux store. The constructor subscribes
 * to separate slices of State, each filtered with DistinctUntilChanged, and mirrors them into
 * bindable properties: the open flag, whether execute is allowed, the info text and the machine
 * status. Pressing execute disables the dialog and dispatches IsMeasuring plus the calibration
 * request. A later change in the completion time or the machine status then shows the result and
 * re-enables the dialog, while a move to Idle or Booting shows a connection-lost warning that
 * closes it. All subscriptions sit in one CompositeDisposable that is released when the dialog
 * closes.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;

using Res = RoleSettingApp.Properties.Resources;

namespace RoleSettingApp.ViewModels
{
    public class CameraMeasurementDialogViewModel : BindableBase, IDialogAware, IDisposable
    {
        #region プライベート変数
        private readonly IStore<State> _store;
        private readonly IDialogService _dialogService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Holds every store subscription made in the constructor, so disposing it stops all
        /// handlers at once.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private bool _disposed = false;

        private bool _canExecute = false;
        private bool _isDialogOpen;
        private string _message;
        private bool _isEnabled = true;
        private string _infoMessage = Res.msg_cameraPositionManagement;
        /// <summary>
        /// Last machine status seen from the store. It stays null until the first status emission,
        /// and OnDialogOpened treats null as not running.
        /// </summary>
        private MachineStatus? _mcoStatus;
        private DisplayUnit _displayUnit;

        private DelegateCommand _onExecutekButtonClicked;
        private DelegateCommand<string> _onSetMarkerPointClicked;
        private DelegateCommand<string> _onReferMarkerPointClicked;
        private DelegateCommand<bool?> _onFlipModeChanged;
        #endregion プライベート変数

        #region constructor
        public CameraMeasurementDialogViewModel(IStore<State> store, IDialogService dialogService, IEventAggregator eventAggregator = null)
        {
            _store = store;
            _dialogService = dialogService;
            // Without an injected aggregator a private instance is created, so the close event
            // published in OnDialogClosed then reaches only subscribers of that instance.
            _eventAggregator = eventAggregator ?? new EventAggregator();

            // 自身の固有の状態に更新があった場合のみ発火する Subscribe
            var isOpenedSubscription = _store.DistinctUntilChanged(state => new { state.ApplicationState.IsCameraMeasurementDialogOpened })
                .Subscribe(state =>
                {
                    AppStateChanged(state.ApplicationState.IsCameraMeasurementDialogOpened);
                });
            _disposables.Add(isOpenedSubscription);

            // _mcoStatus is stored before the handlers run so OnDialogOpened can check it later.
            // The finished-calibration check runs again here because OnCompletedDialogOpened skips
            // while the status is Busy, so a later status change must retry it.
            var statusSubscription = _store.DistinctUntilChanged(state => new { state.McoState.Status })
                .Subscribe(state =>
                {
                    _mcoStatus = state.McoState.Status;
                    McoStateChanged(state.McoState.Status);
                    OnCompletedDialogOpened(state.ApplicationState.IsMeasuring,
                        state.CalibrationSettingState.Calibration.CalibrationResult?.Status,
                        state.McoState.Status);
                });
            _disposables.Add(statusSubscription);

            // CanExecute is recomputed whenever the calibration or either device camera list
            // changes, because validation pairs device cameras with calibration cameras.
            var calibrationSubscription = _store.DistinctUntilChanged(state => new
                {
                    state.CalibrationSettingState.Calibration,
                    state.DeviceState.Cameras,
                    state.DeviceState.OverheadCameras
                })
                .Subscribe(state =>
                {
                    UpdateCanExecute(state.CalibrationSettingState.Calibration, state.DeviceState);
                });
            _disposables.Add(calibrationSubscription);

            // Keyed on the result's LastCompletedTime. A null result gives a null key, so a new
            // completion time is what triggers the result message.
            var lastCompletedTimeSubscription = _store.DistinctUntilChanged(state => new
                {
                    state.CalibrationSettingState.Calibration.CalibrationResult?.LastCompletedTime
                })
                .Subscribe(state =>
                {
                    OnCalibrationResultLastCompletedTimeChanged(state);
                });
            _disposables.Add(lastCompletedTimeSubscription);

            // Keeps InfoMessage in step with the display unit. The field starts with the metric
            // text until this handler first runs.
            var displayUnitSubscription = _store.DistinctUntilChanged(state => state.McoState.DisplayUnitSettings.DisplayUnit)
                .Subscribe(state =>
                {
                    _displayUnit = state.McoState.DisplayUnitSettings.DisplayUnit;
                    UpdateInfoMessage();
                });
            _disposables.Add(displayUnitSubscription);
        }
        #endregion constructor

        #region event
        public event Action<IDialogResult> RequestClose;
        #endregion event

        #region プロパティ
        public string Title => Res.cameraPositionMeasurement;

        public bool CanExecute
        {
            get => _canExecute;
            set => SetProperty(ref _canExecute, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public bool IsDialogOpen
        {
            get => _isDialogOpen;
            set => SetProperty(ref _isDialogOpen, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public string InfoMessage
        {
            get => _infoMessage;
            set => SetProperty(ref _infoMessage, value);
        }

        /// <summary>
        /// Set while a connection-lost warning is queued or shown, so repeated Idle or Booting
        /// updates do not stack several warnings.
        /// </summary>
        private bool IsConnectionLostDialogConfirming { get; set; } = false;

        /// <summary>
        /// Created once on first access. ObservesProperty re-evaluates the command whenever
        /// CanExecute is set, so the execute button enables and disables with validation.
        /// </summary>
        public DelegateCommand OnExecuteButtonClicked
            => _onExecutekButtonClicked ??= new DelegateCommand(ExecuteButtonClicked, () => CanExecute)
                                            .ObservesProperty(() => CanExecute);

        // Marker points "1".."5": record the selected camera's current position, or drive the camera back to it.
        public DelegateCommand<string> OnSetMarkerPointClicked => _onSetMarkerPointClicked ??= new DelegateCommand<string>(SetMarkerPoint);
        public DelegateCommand<string> OnReferMarkerPointClicked => _onReferMarkerPointClicked ??= new DelegateCommand<string>(ReferMarkerPoint);
        // Checked is Invert, unchecked is Auto; ExecuteButtonClicked sends the stored mode.
        public DelegateCommand<bool?> OnFlipModeChanged => _onFlipModeChanged ??= new DelegateCommand<bool?>(isInvert => _store.Dispatch(new FlipModeUpdateAction { FlipMode = isInvert == true ? FlipMode.Invert : FlipMode.Auto }));
        #endregion プロパティ

        #region methods
        /// <summary>
        /// IsEnabled is false from pressing execute until the result or a disconnect re-enables it,
        /// so the dialog cannot be closed in the middle of a measurement.
        /// </summary>
        public bool CanCloseDialog()
        {
            return IsEnabled;
        }

        /// <summary>
        /// Clears the opened flag and the camera row selections in the store and announces the
        /// close. It then disposes the subscriptions so this instance stops reacting to later
        /// state.
        /// </summary>
        public void OnDialogClosed()
        {
            _store.Dispatch(new UpdateIsCameraMeasurementDialogOpenedAction { IsOpened = false });
            _store.Dispatch(new CalibrationCameraListRowSelectedAction { IsOverheadCamera = false });
            _store.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = null });
            _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Publish(new CameraMeasurementDialogEvent());
            Dispose();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The opened flag comes back through the first subscription as IsDialogOpen, which
            // McoStateChanged requires before it reacts.
            _store.Dispatch(new UpdateIsCameraMeasurementDialogOpenedAction { IsOpened = true });
            Message = parameters.GetValue<string>("message");

            // ダイアログ表示時にRun中の場合は、Stopを促す.
            if (_mcoStatus == MachineStatus.Running)
            {
                // Queued at ContextIdle so the stop prompt appears after this dialog has finished
                // opening. Choosing OK dispatches a stop request, and Cancel leaves the machine
                // running.
                _ = Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _dialogService.ShowDialog("MessageDialog",
                        new DialogParameters
                        {
                            { "message", Res.msg_stopRoleSetCameraMeasure },
                            { "message-type", MessageType.Confirm },
                            { "button-type", MessageButtonType.OkCancel },
                        },
                        (IDialogResult res) =>
                        {
                            if (res.Result == ButtonResult.OK)
                            {
                                _store.Dispatch(new McoStopRequestedAction());
                            }
                        });
                }, DispatcherPriority.ContextIdle);
            }
        }
        #endregion メソッド

        #region IDisposable Support
        public void Dispose()
        {
            // A second call returns early, so the CompositeDisposable is disposed only once.
            if (_disposed) { return; }
            _disposed = true;

            _disposables.Dispose();
        }
        #endregion IDisposable Support

        #region private メソッド
        private void OnCalibrationResultLastCompletedTimeChanged(State state)
        {
            OnCompletedDialogOpened(state.ApplicationState.IsMeasuring, state.CalibrationSettingState.Calibration.CalibrationResult?.Status, state.McoState.Status);
        }

        private void ExecuteButtonClicked()
        {
            // Distance and floor marker are read from the current state at click time.
            var calibration = _store.GetState().CalibrationSettingState.Calibration;

            IsEnabled = false;
            // IsMeasuring is set before the calibration request so that OnCompletedDialogOpened,
            // which ignores results while not measuring, accepts the outcome of this run.
            _ = _store.Dispatch(
                new UpdateIsMeasuringAction
                {
                    IsMeasuring = true
                });
            _store.Dispatch(
                new ExecuteCalibrationAction
                {
                    Distance = calibration.BaselineDistance,
                    FloorMarkerId = calibration.FloorMarkerId,
                    FlipMode = calibration.FlipMode
                });
        }

        private void SetMarkerPoint(string markerId)
        {
            var state = _store.GetState();
            // Nothing is recorded while no camera row is selected.
            if (state.ApplicationState.SelectedCameraNo is int cameraId)
            {
                _store.Dispatch(new SetMarkerPointAction { CameraId = cameraId, IsOverheadCamera = state.CalibrationSettingState.IsOverheadCamera, MarkerId = int.Parse(markerId) });
            }
        }

        private void ReferMarkerPoint(string markerId)
        {
            var state = _store.GetState();
            var cameras = state.CalibrationSettingState.IsOverheadCamera ? state.CalibrationSettingState.Calibration.OverheadCameras : state.CalibrationSettingState.Calibration.Cameras;
            var point = cameras?.FirstOrDefault(c => c.Id == state.ApplicationState.SelectedCameraNo)?.Points?.FirstOrDefault(p => p.Id == int.Parse(markerId));
            if (point != null)
            {
                _store.Dispatch(new ReferMarkerPointAction { PanValue = point.Pan ?? 0, TiltValue = point.Tilt ?? 0 });
            }
        }

        // State 変更検知ハンドラ
        private void AppStateChanged(bool isOpened)
        {
            IsDialogOpen = isOpened;
        }

        private void UpdateCanExecute(Calibration calibration, DeviceState deviceState)
        {
            CanExecute = IsValid(deviceState, calibration);
        }

        // マシン状態変更検知ハンドラ
        private void McoStateChanged(MachineStatus status)
        {
            // Example: the status moves from Running to Idle while the dialog is open. Measuring
            // is cleared, the UI is re-enabled and one warning is queued. Closing that warning
            // closes this dialog through RequestClose and switches the menu to the RoleSetting
            // tab.
            if ((status == MachineStatus.Idle || status == MachineStatus.Booting) && IsDialogOpen)
            {
                // Run → Stop or Boot に遷移した場合はダイアログを閉じる.
                _store.Dispatch(
                    new UpdateIsMeasuringAction
                    {
                        IsMeasuring = false
                    });
                IsEnabled = true;

                // MCO 切断の場合はダイアログを表示する
                if (!IsConnectionLostDialogConfirming)
                {
                    IsConnectionLostDialogConfirming = true;
                    _ = Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        _dialogService.ShowDialog("MessageDialog",
                                new DialogParameters
                                {
                            { "message", Res.msg_connectionLost },
                            { "message-type", MessageType.Warning },
                            { "button-type", MessageButtonType.Ok },
                                },
                                (IDialogResult _) =>
                                {
                                    IsConnectionLostDialogConfirming = false;
                                    RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
                                    _store.Dispatch(
                                        new MenuTabSelectChangedAction
                                        {
                                            SelectedTab = MenuTab.RoleSetting
                                        });
                                });
                    }, DispatcherPriority.ContextIdle);
                }
            }
        }

        // 校正完了時のダイアログ表示処理
        private void OnCompletedDialogOpened(bool isMeasuring, CalibrationStatus? calibrationStatus, MachineStatus machineStatus)
        {
            // Runs only during a measurement and not while the machine is Busy. For example, a
            // completion-time change while IsMeasuring is false shows nothing.
            if (!isMeasuring || machineStatus == MachineStatus.Busy)
            {
                return;
            }

            // A null status or any unlisted value falls back to the failure message.
            string message = calibrationStatus switch
            {
                CalibrationStatus.Success => Res.msg_calibrationSuccess,
                CalibrationStatus.InvalidParam => Res.msg_calibrationInvalidParam,
                CalibrationStatus.NotOptimized => Res.msg_calibrationNotOptimized,
                CalibrationStatus.Failure => Res.msg_calibrationFailure,
                _ => Res.msg_calibrationFailure
            };

            // The message dialog is queued, so IsEnabled and IsMeasuring below are reset before it
            // appears. Clearing IsMeasuring also keeps later updates from showing the result a
            // second time.
            _ = Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _dialogService.ShowDialog("MessageDialog",
                    new DialogParameters
                    {
                        { "message", message },
                        { "message-type", MessageType.Confirm },
                        { "button-type", MessageButtonType.Ok },
                    },
                    (IDialogResult res) => { });
            }, DispatcherPriority.ContextIdle);

            IsEnabled = true;
            _ = _store.Dispatch(
                new UpdateIsMeasuringAction
                {
                    IsMeasuring = false
                });
        }

        private bool IsValid(DeviceState device, Calibration calib)
        {
            // Missing device or calibration state keeps the execute button disabled.
            if (device == null || calib == null) { return false; }

            var camsOk = ValidateCameraGroup(device.Cameras, calib.Cameras);
            var ohOk = ValidateCameraGroup(device.OverheadCameras, calib.OverheadCameras);

            return camsOk && ohOk;
        }

        private bool ValidateCameraGroup(
            System.Collections.Generic.List<Camera> deviceCams,
            System.Collections.Generic.List<CalibrationCamera> calibCams)
        {
            // A group with no device cameras needs no calibration and passes. If device cameras
            // exist, an empty calibration list fails.
            if (deviceCams == null || deviceCams.Count == 0) return true;

            if (calibCams == null || calibCams.Count == 0) return false;

            // ToDictionary throws on duplicate calibration camera Ids.
            var calibDict = calibCams.ToDictionary(c => c.Id);

            // Every device camera needs a calibration entry with exactly five points. Example:
            // devices 1 and 2, with calibration 1 having five points and calibration 2 having
            // four, gives false. Calibration entries that have no matching device are ignored.
            foreach (var dev in deviceCams)
            {
                if (!calibDict.TryGetValue(dev.Id, out var cal)) return false;
                if (cal.Points == null || cal.Points.Count != 5) return false;
            }

            return true;
        }

        private void UpdateInfoMessage()
        {
            // Any unit other than Metric selects the inch wording.
            InfoMessage = _displayUnit == DisplayUnit.Metric ? Res.msg_cameraPositionManagement : Res.msg_cameraPositionManagementInch;
        }
        #endregion private メソッド
    }
}
