/*
 * Backs the overhead camera list on the calibration screen with a fixed list of two rows, numbered
 * 1 and 2. Store subscriptions copy the device details, the selected camera and the calibration
 * point counts into those rows. Row clicks go back to the store as selection actions. Any
 * measurement dialog event published on the aggregator disposes the instance. After that, the
 * store subscriptions stop and the rows no longer change.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// キャリブレーション設定　俯瞰カメラリスト ViewModel
    /// </summary>
    public class CalibrationOverheadCameraListViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// 入力対象最大カメラ数
        /// </summary>
        private const int MaxCameraCount = 2;
        /// <summary>
        /// キャリブレーションマーカー最大数
        /// </summary>
        private const int MaxMarkerCount = 5;
        /// <summary>
        /// ストア
        /// </summary>
        private readonly IStore<State> _store;
        /// <summary>
        /// イベントアグリゲーター
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// イベントフラグ
        /// </summary>
        private readonly SubscriptionToken _token;
        /// <summary>
        /// 購読解除管理オブジェクト
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// 解放済フラグ
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// カメラリストアイテム
        /// </summary>
        private ObservableCollection<ObservableCamera> _cameraList = new ObservableCollection<ObservableCamera>();
        /// <summary>
        /// Filled once in the constructor with MaxCameraCount rows; later updates change the rows
        /// in place and never add or remove them.
        /// </summary>
        public ObservableCollection<ObservableCamera> CameraList
        {
            get => _cameraList;
            set => SetProperty(ref _cameraList, value);
        }
        /// <summary>
        /// 登録済カメラ台数
        /// </summary>
        private string _cameraCount = string.Empty;
        /// <summary>
        /// Shown as "(registered/max)", for example "(1/2)".
        /// </summary>
        public string CameraCount
        {
            get => _cameraCount;
            private set => SetProperty(ref _cameraCount, value);
        }
        /// <summary>
        /// 選択中カメラ
        /// </summary>
        private ObservableCamera? _selectedCamera;
        public ObservableCamera? SelectedCamera
        {
            get => _selectedCamera;
            set => SetProperty(ref _selectedCamera, value);
        }
        /// <summary>
        /// 選択状態変更アクション
        /// </summary>
        private DelegateCommand? _onSelectionChanged;
        /// <summary>
        /// Takes no parameter; it reads the selection from the rows' IsSelected flags instead.
        /// </summary>
        public DelegateCommand? OnSelectionChanged =>
            _onSelectionChanged ??= new DelegateCommand(ChangeCameraSelected);

        /// <summary>
        /// 計測ダイアログ通知ハンドラ
        /// </summary>
        /// <param name="e"></param>
        private void OnDialogClosed(CameraMeasurementDialogEvent e)
        {
            // Any CameraMeasurementDialogEvent disposes the instance, whatever its payload.
            Dispose();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store"></param>
        /// <param name="dialogService"></param>
        /// <param name="eventAggregator"></param>
        public CalibrationOverheadCameraListViewModel(
            IStore<State> store
            , IDialogService dialogService, IEventAggregator? eventAggregator = null)
        {
            _store = store;
            // An aggregator created here is visible only to this instance, so in that case Dispose
            // runs only when called directly.
            _eventAggregator = eventAggregator ?? new EventAggregator();

            _token = _eventAggregator
                .GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>()
                .Subscribe(OnDialogClosed);

            // キャリブレーションカメラリストアイテムの初期化
            for (int i = 0; i < MaxCameraCount; i++)
            {
                // Row numbers start at 1, matching the Id values used to look up state cameras.
                Camera cam = new Camera() { Id = i + 1 };
                // Each row gets the store and dialog service directly, so rows can act on their
                // own without going through this view model.
                this.CameraList.Add(new ObservableCamera(cam, _store, dialogService));
            }

            // Info エリア
            var cameraInfoSub = _store
                .DistinctUntilChanged(state =>
                    new
                    {
                        state.DeviceState.OverheadCameras
                    })
                .Subscribe(state =>
                {
                    // A null list is ignored, so the rows keep their last values.
                    InfoStateCameraChanged(state.DeviceState.OverheadCameras);
                });
            // Collected so that Dispose can detach every store subscription at once.
            _disposables.Add(cameraInfoSub);

            // 選択状態
            var cameraSelectSub = _store
                .DistinctUntilChanged(state => new
                {
                    state.ApplicationState.SelectedCameraNo,
                    state.CalibrationSettingState.IsOverheadCamera
                })
                .Subscribe(state =>
                {
                    // Fires when either the camera number or the overhead flag changes, so
                    // switching to the non-overhead list clears the selection here.
                    SelectedCameraChange(state.ApplicationState.SelectedCameraNo, state.CalibrationSettingState.IsOverheadCamera);
                });
            _disposables.Add(cameraSelectSub);

            // 計測結果
            var cameraMeasurementResultSub = _store
                .DistinctUntilChanged(state =>
                    new
                    {
                        state.CalibrationSettingState.Calibration.OverheadCameras
                    })
                .Subscribe(state =>
                {
                    // Only a replaced OverheadCameras list instance triggers an update, not a
                    // change made inside the existing list.
                    TotalRegistrationsChanged(state.CalibrationSettingState.Calibration.OverheadCameras);
                });
            _disposables.Add(cameraMeasurementResultSub);

        }
        /// <summary>
        /// 購読解除
        /// </summary>
        public void Dispose()
        {
            // Guarded so that a repeated event or an explicit second call does nothing.
            if (!this._disposed)
            {
                _eventAggregator
                    .GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>()
                    .Unsubscribe(_token);
                _disposables.Dispose();
                this._disposed = true;
            }
        }

        /// <summary>
        /// リスト選択状態を更新する
        /// </summary>
        private void ChangeCameraSelected()
        {
            // Only the first selected row is used; if no row is selected, nothing is dispatched.
            ObservableCamera? selObs = this.CameraList.FirstOrDefault(c => c.IsSelected == true);
            if (selObs == null)
            {
                return;
            }

            // A CameraNo that is not numeric is skipped without dispatching anything.
            if (int.TryParse(selObs.CameraNo, out int selCameaNo))
            {
                // The overhead flag is dispatched before the camera number, so the second action's
                // state already marks the overhead list as active.
                _store.Dispatch(new CalibrationCameraListRowSelectedAction { IsOverheadCamera = true });
                _store.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = selCameaNo });
            }
        }

        /// <summary>
        /// 登録済カメラ台数を編集
        /// </summary>
        private void UpdateRegisteredCameraCount()
        {
            // A row counts as registered when its address is not empty; a null address also
            // counts.
            string currentCount = this.CameraList.Count(l => l.CameraIPv4Address != string.Empty).ToString();
            string maxCount = MaxCameraCount.ToString();

            this.CameraCount = "(" + currentCount + "/" + maxCount + ")";
        }

        /// <summary>
        /// ステートカメラ情報変動時
        /// </summary>
        /// <param name="cameras"></param>
        private void InfoStateCameraChanged(List<Camera>? cameras)
        {
            // Every row is refreshed, and a row with no matching Id gets a blank Camera, which
            // clears any earlier data.
            if (cameras != null)
            {
                foreach (var obs in this.CameraList)
                {
                    // カメラリストのカメラ番号別に値を更新する
                    Camera? camera = cameras.Find(c => c.Id.ToString() == obs.CameraNo);

                    if (camera != null)
                    {
                        obs.UpdateCameraData(camera);
                    }
                    else
                    {
                        obs.UpdateCameraData(new Camera());
                    }
                }

                // 登録済カメラ台数を編集
                UpdateRegisteredCameraCount();
            }
        }

        /// <summary>
        /// 選択中のカメラに基づいて選択状態を更新する
        /// </summary>
        /// <param name="cameraNo"></param>
        /// <param name="isOverheadCamera"></param>
        private void SelectedCameraChange(int? cameraNo, bool isOverheadCamera)
        {
            this.SelectedCamera = null;
            // A null cameraNo becomes an empty string, which matches no row.
            var selectedObs = this.CameraList.Where(c => c.CameraNo == cameraNo.ToString()).FirstOrDefault();

            // SelectedCamera was reset first, so it stays null unless an overhead camera is
            // selected; for example, cameraNo 2 with isOverheadCamera false leaves it null.
            if (cameraNo != null && CameraList.Any() && isOverheadCamera)
            {
                this.SelectedCamera = selectedObs;
            }
        }

        /// <summary>
        /// ステートカメラ計測結果変動時
        /// </summary>
        /// <param name="cameras"></param>
        private void TotalRegistrationsChanged(List<CalibrationCamera>? cameras)
        {
            if (cameras != null)
            {
                foreach (var obs in this.CameraList)
                {
                    // カメラリストのカメラ番号別に値を更新する
                    CalibrationCamera? camera = cameras.Find(c => c.Id.ToString() == obs.CameraNo);

                    if (camera != null)
                    {
                        // The count is not capped, so six points would show as "6/5".
                        int count = camera.Points != null ? camera.Points.Count() : 0;
                        obs.TotalRegistrations = count.ToString() + "/" + MaxMarkerCount.ToString();
                    }
                    else
                    {
                        // A row with no calibration entry shows "0/5".
                        obs.TotalRegistrations = "0" + "/" + MaxMarkerCount.ToString();
                    }

                }
            }
        }
    }
}
