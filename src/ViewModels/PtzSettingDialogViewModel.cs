/*
 * Shows and edits the pan, tilt and zoom position of the selected camera in a dialog, and returns
 * the edited values to the caller when OK is pressed. Two store subscriptions drive it: one turns
 * the selected camera's PTZ strings into clamped display text, and the other enables the inputs
 * only for a remote camera in a usable state. Text typed into a box is sent back to the store as a
 * slider action when the box loses focus. Closing the dialog clears the camera selection,
 * publishes a close event for the zoom panel, and disposes the subscriptions.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// パン、チルト、ズーム設定ダイアログのDataContext
    /// </summary>
    public class PtzSettingDialogViewModel : BindableBase, IDialogAware, IDisposable
    {
        /// <summary>
        /// Store
        /// </summary>
        private readonly IStore<State> _store;
        /// <summary>
        /// Used only to publish the close event in OnDialogClosed; when none is injected, a private
        /// aggregator is created, and no other view model will hear that event.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Holds both store subscriptions so that Dispose can stop them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();

        /// <summary>
        /// Guards Dispose, which can be reached from OnDialogClosed as well as from the OK and
        /// Cancel handlers.
        /// </summary>
        private bool _disposed;
        private int _currentRoleId = 0;
        private string _panPosition = string.Empty;
        private string _tiltPosition = string.Empty;
        private string _zoomPosotion = string.Empty;
        private string _panRange = string.Empty;
        private string _tiltRange = string.Empty;
        private string _zoomRange = string.Empty;
        private bool _canExecute = false;
        private bool _isPanEnable = false;
        private bool _isTiltEnable = false;
        private bool _isZoomEnable = false;
        /// <summary>
        /// The three focus flags are set by the GotFocus commands and cleared by LostFocusPan,
        /// LostFocusTilt and LostFocusZoom; while one is set, UpdatePtzChanged leaves that box's
        /// text alone so store updates do not overwrite what the user is typing.
        /// </summary>
        private bool _isPanFocused = false;
        private bool _isTiltFocused = false;
        private bool _isZoomFocused = false;

        /// <summary>
        /// ダイアログのタイトル
        /// </summary>
        public string Title => Resources.setViaFeed;

        /// <summary>
        /// 現在のロールID
        /// </summary>
        public int CurrentRoleId
        {
            get => _currentRoleId;
            set => SetProperty(ref _currentRoleId, value);
        }

        /// <summary>
        /// PanのPosition値
        /// </summary>
        public string PanPosition
        {
            get => _panPosition;
            set => SetProperty(ref _panPosition, value);
        }

        /// <summary>
        /// Tiltの位置情報
        /// </summary>
        public string TiltPosition
        {
            get => _tiltPosition;
            set => SetProperty(ref _tiltPosition, value);
        }

        /// <summary>
        /// ZoomのPosition値
        /// </summary>
        public string ZoomPosition
        {
            get => _zoomPosotion;
            set => SetProperty(ref _zoomPosotion, value);
        }

        /// <summary>
        /// PanのRange値
        /// </summary>
        public string PanRange
        {
            get => _panRange;
            set => SetProperty(ref _panRange, value);
        }

        /// <summary>
        /// TiltのRange値
        /// </summary>
        public string TiltRange
        {
            get => _tiltRange;
            set => SetProperty(ref _tiltRange, value);
        }

        /// <summary>
        /// ZoomのRange値
        /// </summary>
        public string ZoomRange
        {
            get => _zoomRange;
            set => SetProperty(ref _zoomRange, value);
        }

        /// <summary>
        /// OKボタンの実行可否
        /// </summary>
        public bool CanExecute
        {
            get => _canExecute;
            set => SetProperty(ref _canExecute, value);
        }

        /// <summary>
        /// Panの有効可否
        /// </summary>
        public bool IsPanEnable
        {
            get => _isPanEnable;
            set => SetProperty(ref _isPanEnable, value);
        }

        /// <summary>
        /// Tiltの有効可否
        /// </summary>
        public bool IsTiltEnable
        {
            get => _isTiltEnable;
            set => SetProperty(ref _isTiltEnable, value);
        }

        /// <summary>
        /// Zoomの有効可否
        /// </summary>
        public bool IsZoomEnable
        {
            get => _isZoomEnable;
            set => SetProperty(ref _isZoomEnable, value);
        }

        /// <summary>
        /// The ??= keeps one command instance per property, so every binding gets the same object;
        /// the same pattern is used for all commands here.
        /// </summary>
        public DelegateCommand OnExecuteOkButtonClicked =>
            _onExecuteOkButtonClicked ??= new DelegateCommand(ExecuteOkButtonClicked);
        private DelegateCommand? _onExecuteOkButtonClicked;

        public DelegateCommand OnExecuteCancelButtonClicked =>
            _onExecuteCancelButtonClicked ??= new DelegateCommand(ExecuteCancelButtonClicked);
        private DelegateCommand? _onExecuteCancelButtonClicked;


        /// <summary>
        /// パンチルトズーム操作エリアonLostFocusイベント
        /// </summary>
        public DelegateCommand<string> OnPanLostFocus =>
            _onPanLostFocus ??= new DelegateCommand<string>(input =>
            {
                LostFocusPan(input);
            });
        private DelegateCommand<string>? _onPanLostFocus;

        /// <summary>
        /// パンチルトズーム操作エリアonLostFocusイベント
        /// </summary>
        public DelegateCommand<string> OnTiltLostFocus =>
            _onTiltLostFocus ??= new DelegateCommand<string>(input =>
            {
                LostFocusTilt(input);
            });
        private DelegateCommand<string>? _onTiltLostFocus;

        /// <summary>
        /// パンチルトズーム操作エリアonLostFocusイベント
        /// </summary>
        public DelegateCommand<string> OnZoomLostFocus =>
            _onZoomLostFocus ??= new DelegateCommand<string>(input =>
            {
                LostFocusZoom(input);
            });
        private DelegateCommand<string>? _onZoomLostFocus;
        /// <summary>
        /// パンチルトズーム操作エリアonGotFocusイベント
        /// </summary>
        public DelegateCommand OnPanGotFocus =>
            _onPanGotFocus ??= new DelegateCommand(() =>
            {
                _isPanFocused = true;
            });
        private DelegateCommand? _onPanGotFocus;
        /// <summary>
        /// パンチルトズーム操作エリアonGotFocusイベント
        /// </summary>
        public DelegateCommand OnTiltGotFocus =>
            _onTiltGotFocus ??= new DelegateCommand(() =>
            {
                _isTiltFocused = true;
            });
        private DelegateCommand? _onTiltGotFocus;
        /// <summary>
        /// パンチルトズーム操作エリアonGotFocusイベント
        /// </summary>
        public DelegateCommand OnZoomGotFocus =>
            _onZoomGotFocus ??= new DelegateCommand(() =>
            {
                _isZoomFocused = true;
            });
        private DelegateCommand? _onZoomGotFocus;

        /// <summary>
        /// ダイアログ操作結果
        /// </summary>
        public event Action<IDialogResult>? RequestClose;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store">Store</param>
        /// <param name="eventAggregator">Eventアグリゲータ</param>
        public PtzSettingDialogViewModel(IStore<State> store, IEventAggregator? eventAggregator = null)
        {
            _store = store;
            // The first subscription re-runs only when the selected camera number or the PtzInfos
            // collection changes, and refreshes the displayed positions.
            _eventAggregator = eventAggregator ?? new EventAggregator();
            _disposables.Add(
                _store
                    .DistinctUntilChanged(state => new { state.ApplicationState.SelectedCameraNo, state.DeviceState.PtzInfos })
                    .Subscribe(state =>
                    {
                        UpdatePtzChanged(state.ApplicationState.SelectedCameraNo, state.DeviceState);
                    })
            );
            // The second subscription re-runs when the selection or the camera list changes, and
            // recomputes which inputs are enabled and whether OK may run.
            _disposables.Add(
                _store
                .DistinctUntilChanged(state => new { state.ApplicationState.SelectedCameraNo, state.DeviceState.Cameras })
                .Subscribe(state =>
                {
                    PtzInfoEnableChange(state.ApplicationState.SelectedCameraNo, state.DeviceState);
                })
            );

            // 初期化
            PanPosition = "0.00";
            // These defaults are set after the subscriptions are made; OnDialogOpened later
            // replaces all three with the caller's values.
            TiltPosition = "0.00";
            ZoomPosition = "0.00";
        }

        /// <summary>
        /// IDialogAwareのインターフェイス
        /// ダイアログを閉じてよいか
        /// </summary>
        /// <returns>ダイアログを閉じてよいかの真偽値</returns>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <inheritdoc cref="IDialogAware.OnDialogOpened(IDialogParameters)"/>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Each value is read under a key equal to the property's name, so the caller must pass
            // parameters with these exact names.
            CurrentRoleId = parameters.GetValue<int>(nameof(CurrentRoleId));
            PanPosition = parameters.GetValue<string>(nameof(PanPosition));
            TiltPosition = parameters.GetValue<string>(nameof(TiltPosition));
            ZoomPosition = parameters.GetValue<string>(nameof(ZoomPosition));
        }

        /// <summary>
        /// IDialogAwareのインターフェイス
        /// ダイアログが閉じられたとき
        /// </summary>
        public void OnDialogClosed()
        {
            // 位置設定ダイアログが閉じられた際、選択カメラ番号を外す
            _store.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = null });
            // Publishing this event is what makes PtzSettingZoomControlViewModel dispose itself;
            // it must reach the same aggregator instance that the zoom panel subscribed to.
            _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>()
                .Publish(new PtzSettingDialogEvent());
            Dispose();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // A second call returns at once, so repeated closing paths cannot dispose the
            // subscriptions twice.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _disposables.Dispose();
        }

        /// <summary>
        /// OKボタンが押下された時のイベント
        /// </summary>
        private void ExecuteOkButtonClicked()
        {
            // Dispose
            Dispose();
            // ダイアログパラメータに保存。
            PtzInfo ptzInfo = new()
            {
                Pan = PanPosition,
                Tilt = TiltPosition,
                Zoom = ZoomPosition,
            };

            // The caller reads the result under the key "ptzInfo"; Pan, Tilt and Zoom carry the
            // displayed strings, which are the store values already divided by 100 and clamped.
            var p = new DialogParameters
            {
                { "ptzInfo", ptzInfo },
            };
            // RequestCloseイベントを呼ぶ
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, p));
        }

        /// <summary>
        /// Cancelボタンが押下された時のイベント
        /// </summary>
        private void ExecuteCancelButtonClicked()
        {
            // Dispose
            Dispose();
            // Cancel returns no parameters, so the caller gets no PTZ values.
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        /// <summary>
        /// Panテキストボックスのフォーカスが外され時のイベント
        /// </summary>
        /// <param name="value"></param>
        private void LostFocusPan(string value)
        {
            // The focus flag is cleared even when parsing fails, so later store updates can again
            // replace the box's text.
            _isPanFocused = false;
            // The typed value is in display units and is multiplied by 100 for the store, the
            // inverse of UpdatePtzChanged; for example "1.5" is dispatched as 150 ticks. Text that
            // does not parse dispatches nothing and leaves CanExecute unchanged.
            if (double.TryParse(value, out double ticks))
            {
                _store.Dispatch(new PanSliderValueChangedAction
                {
                    Ticks = ticks * 100,
                });
                CanExecute = true;
            }
        }

        /// <summary>
        /// Tiltテキストボックスのフォーカスが外され時のイベント
        /// </summary>
        /// <param name="value"></param>
        private void LostFocusTilt(string value)
        {
            // Same steps as LostFocusPan, but dispatches a tilt action; for example "-20" becomes
            // -2000 ticks.
            _isTiltFocused = false;
            if (double.TryParse(value, out double ticks))
            {
                _store.Dispatch(new TiltSliderValueChangedAction
                {
                    Ticks = ticks * 100,
                });
                CanExecute = true;
            }
        }

        /// <summary>
        /// Zoomテキストボックスのフォーカスが外され時のイベント
        /// </summary>
        /// <param name="value"></param>
        private void LostFocusZoom(string value)
        {
            // Same steps as LostFocusPan, but dispatches a zoom action; for example "10" becomes
            // 1000 ticks.
            _isZoomFocused = false;
            if (double.TryParse(value, out double ticks))
            {
                _store.Dispatch(new ZoomSliderValueChangedAction
                {
                    Ticks = ticks * 100,
                });
                CanExecute = true;
            }
        }

        /// <summary>
        /// PTZ位置情報に変更があった際の反映処理
        /// </summary>
        /// <param name="cameraNo">選択されているカメラ</param>
        /// <param name="deviceState">対象DeviceState</param>
        private void UpdatePtzChanged(int? cameraNo, DeviceState deviceState)
        {
            // Nothing changes while no camera is selected, or while the selected camera has no
            // PtzInfo entry.
            if (cameraNo == null)
            { return; }

            var ptzInfo = deviceState.PtzInfos.FirstOrDefault(p => p.CameraId == cameraNo);
            if (ptzInfo == null)
            { return; }

            // Pan
            if (!_isPanFocused && !ptzInfo.Pan.Equals(PanPosition))
            {
                if (decimal.TryParse(ptzInfo.Pan, out var pan))
                {
                    // The store value is divided by 100 and clamped to -180..180; for example
                    // "12345" gives 123.45, and "20000" gives 200, which is shown as 180.
                    var panValue = CheckRangeValue(pan / 100, 180, -180);
                    PanPosition = panValue.ToString();
                    CanExecute = true;
                }
            }

            // Tilt
            if (!_isTiltFocused && !ptzInfo.Tilt.Equals(TiltPosition))
            {
                if (decimal.TryParse(ptzInfo.Tilt, out var tilt))
                {
                    // Tilt is clamped to -90..90; for example "-9500" gives -95, which is shown as
                    // -90.
                    var tiltValue = CheckRangeValue(tilt / 100, 90, -90);
                    TiltPosition = tiltValue.ToString();
                    CanExecute = true;
                }
            }

            // Zoom
            if (!_isZoomFocused && !ptzInfo.Zoom.Equals(ZoomPosition))
            {
                if (decimal.TryParse(ptzInfo.Zoom, out var zoom))
                {
                    // Zoom is clamped between 3.4 and 73; for example "200" gives 2, which is
                    // shown as 3.4, and "5000" gives 50, which is kept.
                    var zoomValue = CheckRangeValue(zoom / 100, 73, 3.4);
                    ZoomPosition = zoomValue.ToString();
                    CanExecute = true;
                }
            }
        }

        /// <summary>
        /// カメラ状態に応じたPTZ操作可否の反映処理
        /// </summary>
        /// <param name="cameraNo">選択されているカメラ</param>
        /// <param name="deviceState">対象DeviceState</param>
        private void PtzInfoEnableChange(int? cameraNo, DeviceState deviceState)
        {
            // Everything is reset to disabled first, so any early return below leaves the inputs
            // and OK disabled.
            IsPanEnable = false;
            IsTiltEnable = false;
            IsZoomEnable = false;
            CanExecute = false;

            if (cameraNo == null)
            { return; }

            var camera = deviceState.Cameras.FirstOrDefault(c => c.Id == cameraNo);
            if (camera == null)
            { return; }

            // Inputs are enabled only for a remote camera whose state is Connecting, Connectable
            // or Unknown; any other device type or state keeps them disabled.
            if (camera.DeviceType?.Type == ConnectionDeviceType.REMOTE_CAMERA)
            {
                if (camera.State == CameraState.Connecting ||
                    camera.State == CameraState.Connectable ||
                    camera.State == CameraState.Unknown)
                {
                    IsPanEnable = true;
                    IsTiltEnable = true;
                    IsZoomEnable = true;
                    CanExecute = true;
                }
            }
        }

        /// <summary>
        /// 値を最小値と最大値の範囲内に収める
        /// </summary>
        /// <param name="value">数値</param>
        /// <param name="maxValue">最大値</param>
        /// <param name="minValue">最小値</param>
        /// <returns></returns>
        private static decimal CheckRangeValue(decimal value, double maxValue, double minValue)
        {
            // The bounds are doubles cast to decimal; a value equal to a bound is returned
            // unchanged.
            var result = value;
            if (value < (decimal)minValue)
            {
                result = (decimal)minValue;
            }
            else if (value > (decimal)maxValue)
            {
                result = (decimal)maxValue;
            }
            return result;
        }
    }
}
