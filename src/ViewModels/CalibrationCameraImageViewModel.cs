/*
 * Drives the live image panel for the camera currently selected on the calibration screen. The
 * constructor builds one MonitoredCamera image area in a 16:9 box and subscribes to four store
 * projections: the video state, the selected camera number together with the overhead flag, the
 * camera list and the overhead camera list. Each subscription looks up the selected camera again
 * from the current state with GetSelectedCamera, then refreshes the image, its status and the text
 * fields shown beside it. A mouse-up on the image dispatches a CameraImageClickedAction built from
 * the click position, both image sizes and the camera's stored pan, tilt and zoom. Dispose
 * releases every subscription and the event token, and it also runs when a
 * CameraMeasurementDialogEvent is published.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Models.States;
using RoleSettingApp.Models.Reducers;
using RoleSettingApp.Interactions;
using RoleSettingApp.Actions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using NLog;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// 測定カメラ映像画像表示用のViewModel
    /// </summary>
    public class CalibrationCameraImageViewModel : BindableBase, IDisposable
    {
        private readonly IStore<State> _store;
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _token;
        /// <summary>
        /// Holds every store subscription made in the constructor so that Dispose can end them all
        /// at once.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Guards Dispose so that a second call, such as an explicit Dispose followed by the dialog
        /// event, does nothing.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// イメージエリアのサイズ
        /// MonitoredCameraのViewModelでは非同期でイメージの生成が行われるため、
        /// 同期的にイメージエリアのサイズを取りたい場合のために用意しています
        /// </summary>
        private readonly double _imageAreaWidth = 678;

        /// <summary>
        /// イメージエリア
        /// </summary>
        private MonitoredCamera? _imageArea;

        /// <summary>
        /// イメージがクリックされたときのイベント処理用Command
        /// </summary>
        private DelegateCommand<ClickedInfo>? _onMouseUp;

        /// <summary>
        /// イメージがクリックされたときのイベント処理が可能か
        /// </summary>
        private bool _canExecuteClickCentering = true;

        /// <summary>
        /// カメラ番号
        /// </summary>
        private string _cameraNo = string.Empty;

        /// <summary>
        /// カメラのIPアドレス
        /// </summary>
        private string _address = string.Empty;

        /// <summary>
        /// カメラの機種名
        /// </summary>
        private string _deviceType = string.Empty;

        /// <summary>
        /// MACアドレス
        /// </summary>
        private string _macAddress = string.Empty;


        /// <summary>
        /// 俯瞰カメラか否かの状態
        /// </summary>
        private bool _isOverheadCamera = false;


        /// <summary>
        /// 測定カメラ機での有効状態
        /// </summary>
        public bool CanExecuteClickCentering
        {
            get => _canExecuteClickCentering;
            // Raising the change here makes OnMouseUp query its can-execute again, because the
            // command observes this property.
            set { SetProperty(ref _canExecuteClickCentering, value, nameof(CanExecuteClickCentering)); }
        }
        public MonitoredCamera? ImageArea
        {
            get => _imageArea;
            set { SetProperty(ref _imageArea, value, nameof(ImageArea)); }
        }
        public string CameraNo
        {
            get => _cameraNo;
            set { SetProperty(ref _cameraNo, value, nameof(CameraNo)); }
        }
        public string Address
        {
            get => _address;
            set { SetProperty(ref _address, value, nameof(Address)); }
        }
        public string ModelName
        {
            // Backed by _deviceType and filled by UpdateCameraInfo with the bracketed model name,
            // for example "[X]", or an empty string.
            get => _deviceType;
            set { SetProperty(ref _deviceType, value, nameof(ModelName)); }
        }

        /// <summary>
        /// 俯瞰カメラか否かの状態
        /// </summary>
        public bool IsOverheadCamera
        {
            get => _isOverheadCamera;
            // Also read as _isOverheadCamera by DispatchClickCenteringAction to choose which PTZ
            // list to search.
            set => SetProperty(ref _isOverheadCamera, value, nameof(IsOverheadCamera));
        }

        /// <summary>
        /// イメージがクリックされたときのイベント処理用Command
        /// </summary>
        public DelegateCommand<ClickedInfo> OnMouseUp => _onMouseUp = (_onMouseUp ??
            new DelegateCommand<ClickedInfo>((ClickedInfo info) =>
            {
                // The command is built on first access and cached in _onMouseUp, so the view
                // always gets the same instance.
                DispatchClickCenteringAction(info);
            },
            (_) =>
            {
                // Only the flag decides; the click info passed to can-execute is ignored.
                return _canExecuteClickCentering;
            }).ObservesProperty(() => CanExecuteClickCentering));

        /// <summary>
        /// カメラ映像表示用のコンストラクタ
        /// </summary>
        /// <param name="store">測定カメラのStore</param>
        /// <param name="eventAggregator"></param>
        public CalibrationCameraImageViewModel(IStore<State> store, IEventAggregator? eventAggregator = null)
        {
            _store = store;
            // If no aggregator is injected, a new one private to this instance is used, so
            // OnDialogClosed only runs for events published on that instance.
            _eventAggregator = eventAggregator ?? new EventAggregator();
            // The token is kept so that Dispose can remove this subscription.
            _token = _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Subscribe(OnDialogClosed);

            // Starts with no camera and an Unconnected status; later store updates replace the
            // camera and status through UpdateMonitoredCamera.
            ImageArea = new MonitoredCamera(store, null, null, null, 0, VideoStatus.Unconnected, string.Empty, new Role(), 1, false);
            // With the width of 678 the height becomes 678 * 9 / 16 = 381.375.
            SetImageAreaSize(_imageAreaWidth);

            // Videoの変更監視
            IDisposable videoStateChangedObserver = _store
                .DistinctUntilChanged(state => state.VideoState)
                .Subscribe(state =>
                {
                    // Fires whenever VideoState differs from the previous value by default
                    // equality, and passes that state's change type on to the handler.
                    VideoStateChanged(state.VideoState.ImageList, GetSelectedCamera(state), state.VideoState.ChangeType);
                });
            _disposables.Add(videoStateChangedObserver);

            // 測定カメラ一覧選択時の変更監視
            IDisposable calibrationCameraListRowSelectedObserver = _store
                .DistinctUntilChanged(state => new {state.ApplicationState.SelectedCameraNo,state.CalibrationSettingState.IsOverheadCamera})
                .Subscribe(state =>
                {
                    // The key is an anonymous type, so a change in either the selected number or
                    // the overhead flag runs this handler.
                    Camera? camera =GetSelectedCamera(state);
                    IsOverheadCamera = state.CalibrationSettingState.IsOverheadCamera;
                    ConvertCameraStateToVideoStatus(camera,state.VideoState.ImageList);
                    UpdateCameraInfo(camera, state.VideoState.ImageList);
                });
            _disposables.Add(calibrationCameraListRowSelectedObserver);

            // Camerasの変更監視
            IDisposable camerasChangedObserver = _store
                .DistinctUntilChanged(state => state.DeviceState.Cameras)
                .Subscribe(state =>
                {
                    // A new device list can change the selected camera's state or connection info,
                    // so both the image status and the header text are refreshed.
                    Camera? camera = GetSelectedCamera(state);
                    CameraStateChanged(camera);
                    UpdateCameraInfo(camera, state.VideoState.ImageList);
                });

            _disposables.Add(camerasChangedObserver);

            // OverheadCameraの変更監視
            IDisposable overheadCamerasChangedObserver = _store
                .DistinctUntilChanged(state => state.DeviceState.OverheadCameras)
                .Subscribe(state =>
                {
                    // Same handling as for the camera list, triggered by the overhead camera list
                    // instead.
                    Camera? camera = GetSelectedCamera(state);
                    CameraStateChanged(camera);
                    UpdateCameraInfo(camera, state.VideoState.ImageList);
                });

            _disposables.Add(overheadCamerasChangedObserver);

        }

        /// <summary>
        /// 測定カメラStateを取得する
        /// </summary>
        /// <param name="s">測定カメラのState</param>
        /// <returns>測定カメラのState</returns>
        private static Camera? GetSelectedCamera(State s)
        {
            // 測定カメラ選択状態による振り分け
            if (! s.CalibrationSettingState.IsOverheadCamera)
            {
                // The overhead flag decides which list is searched; the result is null when
                // SelectedCameraNo is null or no Id matches.
                return s.DeviceState.Cameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
            }
            else
            {
                return s.DeviceState.OverheadCameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
            }
        }


        private static Camera? GetSelectedCameraPtzSetting(State s)
        {
            return s.DeviceState.Cameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
        }

        /// <summary>
        /// 測定カメラダイアログが閉じられたイベント
        /// </summary>
        private void OnDialogClosed(CameraMeasurementDialogEvent e)
        {
            // Closing the dialog ends all store subscriptions and this event subscription.
            Dispose();
        }

        /// <summary>
        /// イメージエリアのサイズを設定する
        /// </summary>
        /// <param name="width">イメージエリアの幅</param>
        private void SetImageAreaSize(double width)
        {
            // アスペクト比16:9固定
            if (ImageArea != null)
            {
                ImageArea.ImageAreaWidth = width;
                // Height is derived from width to keep a fixed 16:9 area.
                ImageArea.ImageAreaHeight = width * 9 / 16;
            }
        }

        /// <summary>
        /// カメラ画像取得状態の変更イベントハンドラー
        /// </summary>
        /// <param name="imageList">カメラ画像取得状態のリスト</param>
        /// <param name="camera">測定カメラ</param>
        private void VideoStateChanged(List<Video> imageList, Camera? camera, ChangeType changeType)
        {
            // The video entry is matched by MAC address; when no camera is selected, the
            // comparison runs against null.
            Video? video = imageList.Where(v => v.MacAddress == camera?.MacAddressFromDevice).FirstOrDefault();

            // With no selection the area goes blank with status Unset rather than Unconnected.
            if (camera == null)
            {
                // 画像エリアの初期化
                InitImageAreas();
                return;
            }

            // カメラは選択されているが、直前のイメージが残っている場合は
            // ここで、EMPTYやUNSUPPORTの画像を表示する。
            // 古い画像が残るのは嫌なので、一旦、EMPTYにしている
            if (video == null)
            {
                // When no video entry exists yet, the old image is cleared first, and then
                // SYSTEM_CAMERA devices are switched to CaptureUnsupported.
                ClearImageAreas();
                ApplyCaptureCaptureUnsupportedImage(camera);
                return;
            }

            switch (changeType)
            {
                // 取得できた動画を反映する
                case ChangeType.Video:
                    ApplyUpdatedImage(video);
                    break;
                // 各画面の切り替え
                case ChangeType.ValueChanged:
                    // Each Apply method checks its own fetch state, so at most one of the next
                    // four changes the area. The capture-unsupported step runs last, and it is the
                    // only one that acts for SYSTEM_CAMERA devices.
                    ApplyUnconnectedImage(video, camera);
                    ApplyStandbyImage(video, camera);
                    ApplyConnectingImage(video, camera);
                    ApplySwitchingImage(video, camera);
                    ApplyCaptureCaptureUnsupportedImage(camera);
                    break;
                // 初期状態の場合のみ画像エリアをクリアする
                default:
                    // Change types other than Video, ValueChanged and Initial leave the area
                    // unchanged.
                    if (changeType == ChangeType.Initial)
                    {
                        ClearImageAreas();
                    }
                    break;
            }
        }


        /// <summary>
        /// 測定カメラ状態の変更イベントハンドラー
        /// </summary>
        /// <param name="camera">測定カメラ</param>
        private void CameraStateChanged(Camera? camera)
        {
            // Only an Unconnectable camera resets the image here; other states wait for a
            // video-state change. SYSTEM_CAMERA devices are excluded.
            if (ImageArea != null && camera?.State is CameraState.Unconnectable && !IsCaptureUnsupportedDevice(camera))
            {
                ImageArea.CameraImage = null;
                ImageArea.VideoStatus = VideoStatus.Unconnected;
            }
        }

        /// <summary>
        /// 測定カメラの情報更新
        /// </summary>
        /// <param name="camera">測定カメラ</param>
        private void UpdateCameraInfo(Camera? camera, List<Video> imageList)
        {
            if (camera == null)
            {
                CameraNo = string.Empty;
                Address = string.Empty;
                ModelName = string.Empty;
                _macAddress = string.Empty;
            }
            else
            {
                // An Id of 0, as in a blank Camera, gives an empty label; Id 3 gives "No.3:".
                CameraNo = (camera.Id == 0) ? string.Empty : $"No.{camera.Id}:";
                // Falls back to an empty string when the connection info or its IPv4 address is
                // missing.
                Address = camera.CameraConnectionInformation?.Address?.V4 ?? "";
                ModelName = (camera.CameraConnectionInformation != null) ? $"[{camera.CameraConnectionInformation.ModelName}]" : string.Empty;
                // The MAC address is kept because the click handler finds the camera by it and
                // sends it with the action.
                _macAddress = camera.MacAddressFromDevice;
            }

            // イメージエリアの更新
            if (ImageArea != null)
            {
                VideoStatus status = ConvertCameraStateToVideoStatus(camera,imageList);
                // The status comes from camera state combined with fetch state, so the overlay
                // matches what ConvertCameraStateToVideoStatus decides.
                ImageArea.UpdateMonitoredCamera(camera, null, null, 0, status, string.Empty, new Role(), 1,IsOverheadCamera);
            }

        }

        /// <summary>
        /// カメラ状態からビデオステータスに変換する
        /// </summary>
        /// <param name="camera">測定カメラ</param>
        /// <returns>ビデオステータス</returns>
        private VideoStatus ConvertCameraStateToVideoStatus(Camera? camera, List<Video> imageList)
        {
            if (camera == null)
            {
                // No camera means Unset, the same status that InitImageAreas uses.
                return VideoStatus.Unset;
            }
            // SYSTEM_CAMERA devices always map to CaptureUnsupported, whatever their connection
            // state.
            if (IsCaptureUnsupportedDevice(camera))
            {
                return VideoStatus.CaptureUnsupported;
            }

            // Takes the lock that VideoReducer uses for the image list while the matching entry's
            // fetch state is read.
            lock (VideoReducer.ImageListLockObject)
            {
                FetchState? fetchState = imageList.Where(i => i.MacAddress == camera.MacAddressFromDevice).FirstOrDefault()?.State;
                switch (camera.State)
                {
                    case CameraState.Initial:
                        return VideoStatus.Connecting;
                    case CameraState.Connecting:
                        return VideoStatus.Connecting;
                    // A connectable camera shows what its fetch reports. For example, fetch
                    // Standby gives Standby, and a missing video entry (null) falls to Connecting.
                    case CameraState.Connectable:
                        return fetchState switch
                        {
                            FetchState.Restored
                            or FetchState.SwitchIdle
                            or FetchState.SwitchStandby
                                => VideoStatus.SwitchStandby,
                            FetchState.Standby
                                => VideoStatus.Standby,
                            _ => VideoStatus.Connecting,
                        };
                    case CameraState.Standby:
                        return VideoStatus.Standby;
                    // An unreachable camera still shows Connecting while its fetch reports
                    // Connecting; otherwise it shows Unconnected.
                    case CameraState.Unconnectable:
                        return fetchState switch
                        {
                            FetchState.Connecting
                                => VideoStatus.Connecting,
                            _ => VideoStatus.Unconnected,
                        };
                    case CameraState.SwitchStandby:
                        return VideoStatus.SwitchStandby;
                    case CameraState.SwitchIdle:
                        return VideoStatus.SwitchStandby;
                    default:
                        return VideoStatus.Unconnected;
                }
            }
        }

        /// <summary>
        /// CaptureUnsupporteDevice, 画像表示しない対応の判定
        /// </summary>
        /// <param name="camera">測定カメラ</param>
        /// <returns>ビデオステータス</returns>
        private bool IsCaptureUnsupportedDevice(Camera? camera)
        {
            // A camera without a device type counts as able to capture.
            if (camera?.DeviceType == null)
            {
                return false;
            }
            return camera.DeviceType.Type switch
            {
                ConnectionDeviceType.SYSTEM_CAMERA
                    => true,
                _ => false,
            };
        }
        /// <summary>
        /// 画像エリアの初期化
        /// </summary>
        private void InitImageAreas()
        {
            if (ImageArea != null)
            {
                ImageArea.CameraImage = null;
                // Unset here, unlike ClearImageAreas, which sets Unconnected.
                ImageArea.VideoStatus = VideoStatus.Unset;
            }
        }

        /// <summary>
        /// 画像エリアのクリア
        /// </summary>
        private void ClearImageAreas()
        {
            if (ImageArea != null)
            {
                ImageArea.CameraImage = null;
                ImageArea.VideoStatus = VideoStatus.Unconnected;
            }
        }
        private void ApplyUpdatedImage(Video video)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                // Only a Fetched entry replaces the image; Video changes in any other fetch state
                // leave the area as it is.
                if (ImageArea != null && video.State == FetchState.Fetched)
                {
                    ImageArea.VideoStatus = VideoStatus.Video;
                    ImageArea.CameraImage = video.Image;
                    // Draw runs after the image and status are set, so it renders the new frame.
                    ImageArea.Draw();
                }
            }
        }
        private void ApplyUnconnectedImage(Video video, Camera camera)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                if (ImageArea != null && video.State == FetchState.Unconnected && !IsCaptureUnsupportedDevice(camera))
                {
                    ImageArea.CameraImage = null;
                    ImageArea.VideoStatus = VideoStatus.Unconnected;
                }
            }
        }
        private void ApplyStandbyImage(Video video, Camera camera)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                if (ImageArea != null && video.State == FetchState.Standby && !IsCaptureUnsupportedDevice(camera))
                {
                    ImageArea.CameraImage = null;
                    ImageArea.VideoStatus = VideoStatus.Standby;
                }
            }
        }
        private void ApplySwitchingImage(Video video, Camera camera)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                // Both switch fetch states show the same SwitchStandby status.
                if (ImageArea != null && (video.State == FetchState.SwitchStandby || video.State == FetchState.SwitchIdle))
                {
                    if (!IsCaptureUnsupportedDevice(camera))
                    {
                        ImageArea.CameraImage = null;
                        ImageArea.VideoStatus = VideoStatus.SwitchStandby;
                    }
                }
            }
        }

        private void ApplyCaptureCaptureUnsupportedImage(Camera? camera)
        {
            if (ImageArea != null && IsCaptureUnsupportedDevice(camera))
            {
                ImageArea.CameraImage = null;
                ImageArea.VideoStatus = VideoStatus.CaptureUnsupported;
            }
        }
        private void ApplyConnectingImage(Video video, Camera camera)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                if (ImageArea != null && video.State == FetchState.Connecting && !IsCaptureUnsupportedDevice(camera))
                {
                    ImageArea.CameraImage = null;
                    ImageArea.VideoStatus = VideoStatus.Connecting;
                }
            }
        }

        /// <summary>
        /// クリックしたときの測定カメラ切り替えを実行する
        /// </summary>
        /// <param name="clickedInfo">クリック情報</param>
        private void DispatchClickCenteringAction(ClickedInfo clickedInfo)
        {
            // Both lists are searched by the stored MAC address, so a click works for a measuring
            // camera or an overhead camera.
            List<Camera> cameras = _store.GetState().DeviceState.Cameras;
            List<Camera> overheadCameras = _store.GetState().DeviceState.OverheadCameras;
            IEnumerable<Camera> unionCameras = cameras.Concat(overheadCameras);
            Camera? camera = unionCameras.FirstOrDefault(c => c.MacAddressFromDevice == _macAddress);

            if (camera != null && ImageArea != null)
            {
                List<PtzInfo> ptzInfos = _store.GetState().DeviceState.PtzInfos;
                List<PtzInfo> overheadPtzInfos = _store.GetState().DeviceState.OverheadPtzInfos;
                // The PTZ list is chosen by the overhead flag and matched by camera Id.
                PtzInfo? ptzInfo = _isOverheadCamera ? overheadPtzInfos.FirstOrDefault(c => c.CameraId == camera.Id) :ptzInfos.FirstOrDefault(c => c.CameraId == camera.Id);

                BitmapImage? cameraImage = ImageArea.CameraImage;
                // Nothing is dispatched until an image is shown and PTZ data exists for the
                // camera, since both are needed to build the action.
                if (cameraImage == null || ptzInfo == null)
                {
                    return;
                }

                // Taken from the bitmap's Width and Height, which WPF reports in
                // device-independent units.
                Size imageSize = new Size(cameraImage.Width, cameraImage.Height);

                // The click position is sent with both the image size and the displayed area size,
                // along with the current pan, tilt and zoom as strings.
                _store.Dispatch(new CameraImageClickedAction
                {
                    Position = clickedInfo.Position,
                    ImageSize = imageSize,
                    ImageAreaSize = clickedInfo.ImageSize,
                    MacAddress = _macAddress,
                    PanBase = ptzInfo.Pan.ToString(),
                    TiltBase = ptzInfo.Tilt.ToString(),
                    ZoomBase = ptzInfo.Zoom.ToString()
                });
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // Unsubscribes from the dialog event before ending the store subscriptions, so a
                // later dialog event does not call back into this instance.
                _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Unsubscribe(_token);
                _disposables.Dispose();

                _disposed = true;
            }
        }
    }
}
