/*
 * Shows the fixed six-row list of measuring cameras and turns a checked row into store actions.
 * The constructor fills rows numbered 1 to 6, and then three store subscriptions keep them
 * current. The device camera list fills each row's data and the "(n/6)" count, the selected number
 * with the overhead flag sets the highlighted row, and the calibration camera list sets each row's
 * "points/5" text. Rows are matched to store data by comparing the Id as a string with the row's
 * CameraNo. Dispose ends the subscriptions, and it also runs on a CameraMeasurementDialogEvent.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Models.States;
using RoleSettingApp.Actions;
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
    /// カメラ一覧用のViewModel
    /// </summary>
    public class CalibrationCameraListViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// 測定カメラの最大登録数
        /// </summary>
        private const int MaxCameraCount = 6;

        /// <summary>
        /// 測定カメラの計測点の最大登録数
        /// </summary>
        private const int MaxMarkerCount = 5;

        private readonly IStore<State> _store;
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _token;
        /// <summary>
        /// Collects the three store subscriptions so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Prevents a second Dispose, for example from the dialog event, from unsubscribing again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// カメラバッチデータのList
        /// </summary>
        private ObservableCollection<ObservableCamera> _cameraList = new ObservableCollection<ObservableCamera>();

        /// <summary>
        /// カメラ台数の文字列
        /// </summary>
        private string _cameraCount = string.Empty;

        /// <summary>
        /// 選択されているカメラ
        /// </summary>
        private ObservableCamera? _selectedCamera;

        /// <summary>
        /// 選択対象が変更されたときのイベント処理用デリゲート
        /// </summary>
        private DelegateCommand? _onSelectionChanged;

        /// <summary>
        /// カメラバッチデータ一覧のプロパティ値を取得・セットする時の処理
        /// </summary>
        public ObservableCollection<ObservableCamera> CameraList
        {
            get => _cameraList;
            set { SetProperty(ref _cameraList, value, nameof(CameraList)); }
        }
        public string CameraCount
        {
            get => _cameraCount;
            private set => SetProperty(ref _cameraCount, value, nameof(CameraCount));
        }
        public ObservableCamera? SelectedCamera
        {
            get => _selectedCamera;
            set { SetProperty(ref _selectedCamera, value, nameof(SelectedCamera)); }
        }

        /// <summary>
        /// 選択対象が変更されたときのイベント処理
        /// </summary>
        public DelegateCommand OnSelectionChanged => _onSelectionChanged = (_onSelectionChanged ?? new DelegateCommand(ChangeCameraSelected));

        /// <summary>
        /// カメラ一覧用のコンストラクタ
        /// </summary>
        /// <param name="store">測定カメラのStore</param>
        /// <param name="dialogService"></param>
        /// <param name="eventAggregator"></param>
        public CalibrationCameraListViewModel(IStore<State> store, IDialogService dialogService, IEventAggregator? eventAggregator = null)
        {
            _store = store;
            // Without an injected aggregator a private one is created, so the close event only
            // arrives if it is published on that instance.
            _eventAggregator = eventAggregator ?? new EventAggregator();
            _token = _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Subscribe(OnDialogClosed);

            // カメラ数の行を初期表示（最大まで）用意しておく
            for (int i = 0; i < MaxCameraCount; i++)
            {
                // Rows are created for Ids 1 to 6 whether or not such devices exist; missing
                // devices show as blank rows.
                Camera initCamera = new Camera
                {
                    // 測定カメラ一覧のカメラ番号
                    Id = i + 1,
                };
                // Each row receives the store and the dialog service; the last argument is passed
                // as null.
                CameraList.Add(new ObservableCamera(initCamera, _store, dialogService, null));
            }

            // The key wraps the Cameras value, so this fires when the list value differs by
            // default equality from the previous one.
            IDisposable camerasChangedObserver = _store
              .DistinctUntilChanged(state => new { state.DeviceState.Cameras })
              .Subscribe(state =>
              {
                  InfoStateCameraChanged(state.DeviceState.Cameras);
              });
            _disposables.Add(camerasChangedObserver);

            // 測定カメラ・照明カメラ一覧選択時の変更監視
            IDisposable cameraListRowSelectedObserver = _store
                .DistinctUntilChanged(state => new { state.ApplicationState.SelectedCameraNo,state.CalibrationSettingState.IsOverheadCamera })
                .Subscribe(state =>
                {
                    // Fires when either the selected number or the overhead flag changes.
                    SelectedCameraChange(state.ApplicationState.SelectedCameraNo, state.CalibrationSettingState.IsOverheadCamera);
                });
            _disposables.Add(cameraListRowSelectedObserver);

            // 測定カメラ一覧の件数表示の更新
            IDisposable calibrationCamerasChangedObserver = _store
                .DistinctUntilChanged(state => new { state.CalibrationSettingState.Calibration.Cameras })
                .Subscribe(state =>
                {
                    TotalRegistrationsChanged(state.CalibrationSettingState.Calibration.Cameras);
                });
            _disposables.Add(calibrationCamerasChangedObserver);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // Store subscriptions end before the event token is removed, the reverse of the
                // image view model's order.
                _disposables.Dispose();
                _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Unsubscribe(_token);

                _disposed = true;
            }
        }

        /// <summary>
        /// 測定カメラダイアログが閉じられたイベント
        /// </summary>
        private void OnDialogClosed(CameraMeasurementDialogEvent e)
        {
            Dispose();
        }

        /// <summary>
        /// 選択しているカメラのチェック状態が変更された時の処理
        /// </summary>
        private void ChangeCameraSelected()
        {
            // Only the first checked row is used when several are checked.
            var selectedRow = CameraList.FirstOrDefault(c => c.IsSelected);
            if (selectedRow is null)
            {
                // 選択しているカメラがない（全てのチェックを外した）場合は、何もしない
                return;
            }

            // A CameraNo that is not numeric dispatches nothing.
            if (int.TryParse(selectedRow.CameraNo, out int cameraNo))
            {
                // Two separate dispatches: the overhead flag is cleared first, then the number is
                // set, so selection observers may run once for each.
                _store.Dispatch(new CalibrationCameraListRowSelectedAction()
                {
                    //俯瞰カメラのカメラ情報ではない
                    IsOverheadCamera = false
                });

                // カメラ選択状態を変更する
                _store.Dispatch(new CameraRowSelectedActions()
                {
                    SelectedCameraNo = cameraNo
                });
            }
        }

        /// <summary>
        /// 測定カメラの登録台数更新
        /// </summary>
        /// <param name="cameras">情報取得中のカメラの一覧データ</param>

        private void UpdateRegisteredCameraCount(List<Camera> cameras)
        {
            // For example, 4 cameras give "(4/6)". Every camera in the list is counted, including
            // any whose Id matches no row.
            CameraCount = "(" + cameras.Count.ToString() + "/" + MaxCameraCount.ToString() + ")";
        }

        /// <summary>
        /// Stateの測定カメラリスト変更イベントハンドラー
        /// </summary>
        /// <param name="cameras">情報取得中のカメラの一覧データ</param>

        private void InfoStateCameraChanged(List<Camera> cameras)
        {
            // 会場基準装置から取得した機器一覧を、測定カメラ一覧データに変換する
            if (cameras != null)
            {
                foreach (ObservableCamera observableCamera in CameraList)
                {
                    // 機器一覧のリストから、カメラ番号が一致するカメラを検索する
                    Camera? camera = cameras.Find(c => c.Id.ToString() == observableCamera.CameraNo);
                    // A row with no matching device gets a blank Camera, which clears the data
                    // shown for it.
                    if (camera != null)
                    {
                        observableCamera.UpdateCameraData(camera);
                    }
                    else
                    {
                        // 見つからなかったら、管理しているカメラ情報をクリアする
                        observableCamera.UpdateCameraData(new Camera());
                    }
                }
                // The count is refreshed only when the list is not null; a null list leaves rows
                // and count unchanged.
                UpdateRegisteredCameraCount(cameras);
            }
        }

        /// <summary>
        /// 選択する測定カメラ一覧の変更イベントハンドラー
        /// </summary>
        /// <param name="cameraNo">選択されたカメラ番号</param>
        /// <param name="isOverheadCamera">俯瞰カメラか否か</param>
        private void SelectedCameraChange(int? cameraNo, bool isOverheadCamera)
        {
            // Cleared first, so an overhead selection or a null number leaves no row highlighted.
            SelectedCamera = null;
            if (cameraNo != null && CameraList.Any() && !isOverheadCamera)
            {
                // Leaves null when no row's CameraNo equals the number, for example 7.
                SelectedCamera = CameraList.Where(c => c.CameraNo == cameraNo.ToString()).FirstOrDefault();
            }
        }

        /// <summary>
        /// 計測点数更新
        /// </summary>
        /// <param name="cameras">情報取得中のカメラの一覧データ</param>
        private void TotalRegistrationsChanged(List<CalibrationCamera> cameras)
        {

            // A null list leaves every row's text unchanged.
            if (cameras != null)
            {
                foreach (ObservableCamera camera in CameraList)
                {
                    CalibrationCamera? calibrationCamera = cameras.Find(c => c.Id.ToString() == camera.CameraNo);
                    if (calibrationCamera != null)
                    {
                        // A null Points list counts as 0; three points give "3/5".
                        int pointCount = calibrationCamera.Points != null ? calibrationCamera.Points.Count() : 0;
                        camera.TotalRegistrations = pointCount.ToString() + "/" + MaxMarkerCount.ToString();
                    }
                    else
                    {
                        // Rows with no calibration entry show "0/5".
                        camera.TotalRegistrations = "0/" + MaxMarkerCount.ToString();
                    }
                }

            }
        }
    }
}
