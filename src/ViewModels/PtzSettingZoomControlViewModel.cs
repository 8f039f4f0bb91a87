/*
 * Drives the zoom controls for the selected camera: tele, wide and stop buttons, plus a slider
 * whose value and limits come from the selected camera's PtzInfo. Controls work only while a
 * remote camera is Connecting or Connectable. One store subscription tracks the selection and the
 * camera list, and the other tracks PTZ data. The panel disposes itself when the settings dialog
 * publishes its close event.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class PtzSettingZoomControlViewModel : BindableBase, IDisposable
    {
        private readonly IStore<State> _store;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Token for the dialog-close subscription, which Dispose uses to unsubscribe.
        /// </summary>
        private readonly SubscriptionToken _ptzSettingToken;
        private readonly CompositeDisposable _disposables = new();

        private bool _disposed = false;
        private bool _canControl = false;
        /// <summary>
        /// Set while the user drags the slider; UpdateSliderValue skips updates while it is set, so
        /// store values do not move the thumb under the pointer.
        /// </summary>
        private bool _isSliderValueChanging = false;
        private double _sliderValue = 0;
        /// <summary>
        /// The slider limits start at 570 and 7300 and are replaced by the camera's MinimumZoom and
        /// MaximumZoom once a PtzInfo for the selected camera arrives.
        /// </summary>
        private double _sliderMaxValue = 7300;
        private double _sliderMinValue = 570;

        /// <summary>
        /// 操作制御可否
        /// </summary>
        public bool CanControl
        {
            get => _canControl;
            set => SetProperty(ref _canControl, value);
        }

        /// <summary>
        /// sliderのMouseDown
        /// </summary>
        public bool IsSliderValueChanging
        {
            get => _isSliderValueChanging;
            set => SetProperty(ref _isSliderValueChanging, value);
        }

        /// <summary>
        /// Zoomスライダーの値
        /// </summary>
        public double ZoomSliderValue
        {
            get => _sliderValue;
            set => SetProperty(ref _sliderValue, value);
        }

        /// <summary>
        /// Zoomスライダーの最大値
        /// </summary>
        public double ZoomSliderMaxValue
        {
            get => _sliderMaxValue;
            set => SetProperty(ref _sliderMaxValue, value);
        }

        /// <summary>
        /// Zoomスライダーの最小値
        /// </summary>
        public double ZoomSliderMinValue
        {
            get => _sliderMinValue;
            set => SetProperty(ref _sliderMinValue, value);
        }

        /// <summary>
        /// ZoomButton_MouseUpイベント
        /// </summary>
        public DelegateCommand OnZoomButtonUp =>
            new DelegateCommand(() =>
            {
                DispatchZoomButtonUpDownAction(ZoomParameter.Stop);
            });

        /// <summary>
        /// ZoomButton_TELEイベント
        /// </summary>
        public DelegateCommand OnZoomTeleButtonDown =>
            new DelegateCommand(() =>
            {
                DispatchZoomButtonUpDownAction(ZoomParameter.Tele);
            });

        /// <summary>
        /// ZoomButton_WIDEイベント
        /// </summary>
        public DelegateCommand OnZoomWideButtonDown =>
            new DelegateCommand(() =>
            {
                DispatchZoomButtonUpDownAction(ZoomParameter.Wide);
            });

        public DelegateCommand OnSliderValueChanging =>
            new DelegateCommand(() =>
            {
                IsSliderValueChanging = true;
            });

        public DelegateCommand<double?> OnSliderValueChanged =>
            _onSliderValueChanged ??= new DelegateCommand<double?>(ticks =>
            {
                // The slider value is dispatched as is, already in store units, and the drag flag
                // is cleared only after dispatching.
                _store.Dispatch(new ZoomSliderValueChangedAction()
                {
                    Ticks = ticks,
                });

                IsSliderValueChanging = false;
            },
            _ => CanControl)
            .ObservesProperty(() => CanControl);

        private DelegateCommand<double?>? _onSliderValueChanged;

        public PtzSettingZoomControlViewModel(IStore<State> store, IEventAggregator? eventAggregator = null)
        {
            _store = store;
            _eventAggregator = eventAggregator ?? new EventAggregator();
            // eventの購読
            _ptzSettingToken = _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>()
                .Subscribe(OnDialogClosed);
            // Runs on a change of selection or camera list: recomputes CanControl, then reloads
            // the slider for the newly selected camera.
            _disposables.Add(
                _store.DistinctUntilChanged(
                    state => new
                    {
                        state.ApplicationState.SelectedCameraNo,
                        state.DeviceState.Cameras,
                    })
                   .Subscribe(state =>
                   {
                       UpdateCanControl(GetSelectedCamera(state));
                       UpdateSliderValue(GetSelectedPtzInfo(state));
                   })
            );

            // Runs on any PtzInfos change, for any camera; the selected camera's entry is looked
            // up each time.
            _disposables.Add(
               _store.DistinctUntilChanged(state => new { state.DeviceState.PtzInfos })
                     .Subscribe(state =>
                     {
                         UpdateSliderValue(GetSelectedPtzInfo(state));
                     })
            );
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Unsubscribes from the close event as well as the store, so a later close event does
            // not reach a disposed panel.
            _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Unsubscribe(_ptzSettingToken);
            _disposables.Dispose();
            _disposed = true;
        }

        /// <summary>
        /// Returns null when nothing is selected or when no camera or PtzInfo has the selected
        /// number.
        /// </summary>
        private static Camera? GetSelectedCamera(State s)
            => s.DeviceState.Cameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);

        private static PtzInfo? GetSelectedPtzInfo(State s)
            => s.DeviceState.PtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo);

        private void OnDialogClosed(PtzSettingDialogEvent e)
        {
            Dispose();
        }

        /// <summary>
        /// Zoom操作による実行
        /// </summary>
        /// <param name="parameter">操作情報</param>
        private void DispatchZoomButtonUpDownAction(ZoomParameter parameter)
        {
            // Button presses are ignored unless CanControl is true. Stop also starts a 100 ms
            // block, during which further Tele or Wide presses are ignored.
            if (CanControl)
            {
                if (parameter == ZoomParameter.Stop)
                {
                    DisablePtzfShortTime();
                }
                _store.Dispatch(new ZoomButtonUpDownAction()
                {
                    Parameter = parameter,
                });
            }
        }

        /// <summary>
        /// コントロール制御可否更新
        /// </summary>
        /// <param name="camera">カメラ情報</param>
        private void UpdateCanControl(Camera? camera)
        {
            CanControl = false;
            // A null camera does not match the pattern, so CanControl stays false.
            if (camera
                is { State: CameraState.Connecting or CameraState.Connectable }
                and { DeviceType.Type: ConnectionDeviceType.REMOTE_CAMERA })
            {
                CanControl = true;
            }
        }

        /// <summary>
        /// ズームスライダー値を更新する。
        /// </summary>
        /// <param name="ptzInfo">PTZ情報</param>
        private void UpdateSliderValue(PtzInfo? ptzInfo)
        {
            if (ptzInfo is not { } p || IsSliderValueChanging)
            {
                return;
            }

            // Values that do not parse become 0; for example MaximumZoom "7300" gives 7300.0.
            ZoomSliderValue = ParseOrDefault(p.Zoom);
            ZoomSliderMaxValue = ParseOrDefault(p.MaximumZoom);
            ZoomSliderMinValue = ParseOrDefault(p.MinimumZoom);
        }

        /// <summary>
        /// PTZからの反映が来た際、ボタン操作を一時的に禁止する
        /// </summary>
        private async void DisablePtzfShortTime()
        {
            // Writes the backing field directly, so no change notification is raised and the bound
            // controls and the slider command are not re-evaluated; only the CanControl check in
            // DispatchZoomButtonUpDownAction sees the block.
            _canControl = false;
            await Task.Delay(100);
            _canControl = true;
        }

        /// <summary>
        /// Parses as decimal and converts to double; null or invalid text gives 0.
        /// </summary>
        internal static double ParseOrDefault(string value)
            => decimal.TryParse(value, out var d) ? (double)d : default;
    }
}
