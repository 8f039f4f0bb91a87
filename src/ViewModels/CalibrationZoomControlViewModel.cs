/*
 * Runs the zoom buttons and zoom slider for the camera currently selected in the store. One
 * subscription watches the selection, the overhead flag and both camera lists, then recomputes
 * CanControl and the slider. A second subscription refreshes the slider whenever either PTZ info
 * list changes. While the user drags the slider, the IsSliderValueChanging flag stops incoming PTZ
 * values from overwriting it. Dispose releases both subscriptions and the event token; it runs
 * either when called directly or when a CameraMeasurementDialogEvent is published.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.ViewModels.Extensions;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// カメラ計測画面のズーム操作コンポーネントのViewModel
    /// </summary>
    public class CalibrationZoomControlViewModel : BindableBase, IDisposable
    {
        private readonly IStore<State> _store;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Kept so Dispose can unsubscribe the dialog-closed handler.
        /// </summary>
        private readonly SubscriptionToken _token;
        /// <summary>
        /// Holds both store subscriptions so they are released together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();
        /// <summary>
        /// Makes Dispose idempotent, whether it is called directly or through the dialog-closed
        /// event.
        /// </summary>
        private bool _disposed;
        
        // コンポーネント制御関連
        private bool _canControl = false;
        /// <summary>
        /// True from the start of a slider drag until its value has been dispatched.
        /// </summary>
        private bool _isSliderValueChanging = false;
        public bool CanControl
        {
            get { return _canControl; }
            set { SetProperty(ref _canControl, value); }
        }

        /// <summary>
        /// ズームのスライダーバーの値が変更中かどうか
        /// </summary>
        public bool IsSliderValueChanging
        {
            get { return _isSliderValueChanging; }
            set { SetProperty(ref _isSliderValueChanging, value); }
        }

        // スライダー関連
        private double _sliderValue;
        /// <summary>
        /// Starting bounds only; UpdateSliderValue replaces them once PTZ info for the selected
        /// camera arrives.
        /// </summary>
        private double _sliderMaxValue = 7300.0f;
        private double _sliderMinValue = 570.0f;
        public double ZoomSliderValue
        {
            get { return _sliderValue; }
            set { SetProperty(ref _sliderValue, value); }
        }

        public double ZoomSliderMaxValue
        {
            get { return _sliderMaxValue; }
            set { SetProperty(ref _sliderMaxValue, value); }
        }

        public double ZoomSliderMinValue
        {
            get { return _sliderMinValue; }
            set { SetProperty(ref _sliderMinValue, value); }
        }

        // ズームボタン操作関連
        public DelegateCommand OnZoomButtonUp => new DelegateCommand(() =>
        {
            // Releasing either zoom button sends Stop.
            DispatchZoomButtonUpDownAction(ZoomParameter.Stop);
        });
        /// <summary>
        /// Pressing a button sends Tele or Wide, and the action continues until the Stop sent on
        /// release.
        /// </summary>
        public DelegateCommand OnZoomTeleButtonDown => new DelegateCommand(() =>
        {
            DispatchZoomButtonUpDownAction(ZoomParameter.Tele);
        });
        public DelegateCommand OnZoomWideButtonDown => new DelegateCommand(() =>
        {
            DispatchZoomButtonUpDownAction(ZoomParameter.Wide);
        });

        // スライダー操作関連
        public DelegateCommand OnSliderValueChanging => new DelegateCommand(() =>
        {
            // Set when a drag begins, so store updates do not move the slider under the user.
            IsSliderValueChanging = true;
        });
        private DelegateCommand<double?>? _onSliderValueChanged;
        /// <summary>
        /// The slider's ticks are forwarded as-is, null included. The command is disabled whenever
        /// CanControl is false.
        /// </summary>
        public DelegateCommand<double?> OnSliderValueChanged => _onSliderValueChanged ??= new DelegateCommand<double?>(ticks =>
        {
            // スライダーの値が変更されたらアクション実行
            _store.Dispatch(new ZoomSliderValueChangedAction() { Ticks = ticks });
            // Cleared only after dispatching, so the PTZ update caused by the new value can
            // refresh the slider again.
            IsSliderValueChanging = false;
        }, _ => CanControl).ObservesProperty(() => CanControl);


        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="store">ステート管理</param>
        /// <param name="eventAggregator">EventAggregator</param>
        public CalibrationZoomControlViewModel(IStore<State> store, IEventAggregator? eventAggregator = null)
        {
            _store = store;
            // Without an injected aggregator, this instance gets its own, and the dialog-closed
            // handler then fires only for events published on that private instance.
            _eventAggregator = eventAggregator ?? new EventAggregator();
            // ダイアログが閉じられるときにイベントを発火して、CalibrationZoomControlViewModelのDispose()メソッドをコールする
            _token = _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Subscribe(OnDialogClosed);

            {
                // Selecting a different camera, switching between overhead and normal cameras, or
                // any change to the camera lists re-runs both updates.
                var selectionSubscription = _store
                .DistinctUntilChanged(s => new
                {
                    s.ApplicationState.SelectedCameraNo,
                    s.CalibrationSettingState.IsOverheadCamera,
                    s.DeviceState.Cameras,
                    s.DeviceState.OverheadCameras,
                })
                .Subscribe(s =>
                {
                    // CanControl is computed first, then the slider is refreshed from the selected
                    // camera's PTZ info.
                    UpdateCanControl(GetSelectedCamera(s));
                    UpdateSliderValue(GetSelectedPtzInfo(s));
                });

                _disposables.Add(selectionSubscription);
            }

            {
                // PTZ values change independently of the camera list, so only the slider is
                // refreshed here.
                var ptzInfoSubscription = _store
                .DistinctUntilChanged(s => new
                {
                    s.DeviceState.PtzInfos,
                    s.DeviceState.OverheadPtzInfos,
                })
                .Subscribe(s =>
                {
                    UpdateSliderValue(GetSelectedPtzInfo(s));
                });

                _disposables.Add(ptzInfoSubscription);
            }
        }

        public void Dispose()
        {
            // Later calls do nothing.
            if (!_disposed)
            {
                _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Unsubscribe(_token);
                _disposables.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// Chooses the overhead or normal list by the overhead flag and matches on
        /// SelectedCameraNo; returns null when no camera matches.
        /// </summary>
        private static Camera? GetSelectedCamera(State s)
        {
            return s.CalibrationSettingState.IsOverheadCamera
                ? s.DeviceState.OverheadCameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo)
                : s.DeviceState.Cameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
        }

        /// <summary>
        /// Same choice as GetSelectedCamera, but matched by CameraId in the PTZ lists.
        /// </summary>
        private static PtzInfo? GetSelectedPtzInfo(State s)
        {
            return s.CalibrationSettingState.IsOverheadCamera
                ? s.DeviceState.OverheadPtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo)
                : s.DeviceState.PtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo);
        }

        /// <summary>
        /// ダイアログが閉じられた際に呼ばれるハンドラ
        /// </summary>
        /// <param name="e">ダイアログのイベント</param>
        private void OnDialogClosed(CameraMeasurementDialogEvent e)
        {
            // Any published dialog event disposes this instance; the event's contents are not
            // read.
            Dispose();
        }

        /// <summary>
        /// ズームボタン操作にかかるアクションをディスパッチします
        /// </summary>
        /// <param name="parameter">ズーム操作指示</param>
        private void DispatchZoomButtonUpDownAction(ZoomParameter parameter)
        {
            // Presses and releases are dropped while the camera is not controllable.
            if (!CanControl) return;

            // A Stop briefly blocks further button actions before Stop itself is dispatched.
            if (parameter == ZoomParameter.Stop) DisablePtzfShortTime();
            _store.Dispatch(new ZoomButtonUpDownAction() { Parameter = parameter });
        }

        /// <summary>
        /// 操作有効可否判定ロジック
        /// </summary>
        /// <param name="camera">選択中のカメラ</param>
        private void UpdateCanControl(Camera? camera)
        {
            // Reset first, so a missing camera leaves control disabled.
            CanControl = false;

            if (camera is null) return;

            // 接続処理中、または有効な映像が取得可能 かつ　映像カメラ または　遠隔カメラ　であれば有効
            CanControl = (camera.State == CameraState.Connecting || camera.State == CameraState.Connectable)
                && (camera.DeviceType?.Type == ConnectionDeviceType.REMOTE_CAMERA || camera.DeviceType?.Type == ConnectionDeviceType.VIDEO_CAMERA);
        }

        /// <summary>
        /// スライダーの値を更新
        /// </summary>
        /// <param name="ptzInfo">選択中のカメラのPTZ情報</param>
        private void UpdateSliderValue(PtzInfo? ptzInfo)
        {
            // Skips when there is no PTZ info, and during a drag so the thumb is not overwritten.
            if (ptzInfo is null || IsSliderValueChanging) return;

            // スライダーの値を更新する際にValueChangedの処理が走るので注意
            // 今回は CalibrationZoomControl.xaml.cs の SliderValueChanged で処理するようにしている
            ZoomSliderValue = ToDouble(ptzInfo.Zoom);
            // The bounds are set after the value, so the slider may briefly hold a value outside
            // the old range.
            ZoomSliderMaxValue = ToDouble(ptzInfo.MaximumZoom);
            ZoomSliderMinValue = ToDouble(ptzInfo.MinimumZoom);

            // Parses with decimal.TryParse, then converts to double. "5000" becomes 5000.0, while
            // a null or unparseable string becomes 0.
            static double ToDouble(string value)
            {
                if (!decimal.TryParse(value, out var result)) return 0d;
                return (double)result;
            }
        }

        /// <summary>
        /// Writes the backing field directly, so no PropertyChanged fires and the commands are not
        /// re-queried. Only the CanControl check in DispatchZoomButtonUpDownAction sees the 100 ms
        /// block, after which the field is set back to true.
        /// </summary>
        private async void DisablePtzfShortTime()
        {
            _canControl = false;
            await System.Threading.Tasks.Task.Delay(100);
            _canControl = true;
        }
    }
}
