/*
 * Keeps one MonitoredCamera image area in step with the Redux store for whichever camera is
 * selected, and turns clicks on that image into a centering action. The constructor subscribes to
 * four slices of state: the video list, the selected camera number, the cameras and the overhead
 * cameras. Each change looks up the selected camera by Id, then either shows a fresh frame or
 * blanks the image and sets a status such as Connecting, Standby or CaptureUnsupported. The
 * number, address and model labels are refreshed alongside, and the camera's MAC address is kept
 * so a later click can find it again. Everything is torn down when a PtzSettingDialogEvent is
 * published or Dispose is called.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Redux;
using System.Reactive.Disposables;
using RoleSettingApp.Actions;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models.Reducers;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace RoleSettingApp.ViewModels
{
    public class PtzSettingCameraImageViewModel : BindableBase, IDisposable
    {
        private readonly IStore<State> _store;
        private readonly IEventAggregator _eventAggregator;
        private readonly SubscriptionToken _token;
        private bool _disposed = false;

        /// <summary>
        /// The event aggregator is optional. Without one a private instance is created, which no
        /// outside publisher can reach, so disposal then happens only through an explicit Dispose
        /// call.
        /// </summary>
        public PtzSettingCameraImageViewModel(IStore<State> store, IEventAggregator eventAggregator = null)
        {
            _store = store;
            _eventAggregator = eventAggregator ?? new EventAggregator();
            _token = _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Subscribe(OnDialogClosed);
            // Placeholder area with no camera and Unconnected status, built before the
            // subscriptions so later handlers have an area to write to.
            ImageArea = new MonitoredCamera(store, null, null, null, 0, VideoStatus.Unconnected, "", new Role(), 1, false);
            // 678 wide gives 678 * 9 / 16 = 381.375 tall, a 16:9 area.
            SetImageAreaSize(_imageAreaWidth);

            // Fires for each new VideoState instance and routes it by its ChangeType.
            var s1 = _store.DistinctUntilChanged(state => state.VideoState).Subscribe(state =>
            {
                VideoStateChanged(state.VideoState.ImageList, GetSelectedCamera(state), state.VideoState.ChangeType);
            });
            _disposables.Add(s1);

            // Tuple equality compares the wrapped number, so this fires only when the selected
            // number changes, including to or from null.
            var s2 = _store.DistinctUntilChanged(state => new Tuple<int?>(state.ApplicationState.SelectedCameraNo)).Subscribe(state =>
            {
                var camera = GetSelectedCamera(state);
                ConvertCameraStateToVideoStatus(camera, state.VideoState.ImageList);
                UpdateCameraInfo(camera, state.VideoState.ImageList);
            });
            _disposables.Add(s2);

            // Changes to the camera list and to the overhead list get the same handling, but the
            // selected camera is still looked up only in Cameras.
            var s3 = _store.DistinctUntilChanged(state => state.DeviceState.Cameras).Subscribe(state =>
            {
                var camera = GetSelectedCamera(state);
                CameraStateChanged(camera);
                UpdateCameraInfo(camera, state.VideoState.ImageList);
            });
            _disposables.Add(s3);

            var s4 = _store.DistinctUntilChanged(state => state.DeviceState.OverheadCameras).Subscribe(state =>
            {
                var camera = GetSelectedCamera(state);
                CameraStateChanged(camera);
                UpdateCameraInfo(camera, state.VideoState.ImageList);
            });
            _disposables.Add(s4);
        }

        /// <summary>
        /// Disposing here stops all store subscriptions and the event subscription together.
        /// </summary>
        private void OnDialogClosed(PtzSettingDialogEvent e)
        {
            Dispose();
        }

        /// <summary>
        /// Guarded by _disposed, so a second call, for example after the dialog event, does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Unsubscribe(_token);
                _disposables.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or no camera has that Id; overhead cameras are
        /// never searched here.
        /// </summary>
        private static Camera GetSelectedCamera(State s)
        {
            return s.DeviceState.Cameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
        }

        private void SetImageAreaSize(double width)
        {
            if (ImageArea != null)
            {
                ImageArea.ImageAreaWidth = width;
                ImageArea.ImageAreaHeight = width * 9 / 16;
            }
        }

        /// <summary>
        /// Order of cases: no camera gives Unset; a camera with no matching video gives
        /// Unconnected, or CaptureUnsupported for such devices; otherwise Initial clears, Video
        /// shows the new frame, and ValueChanged runs every status applier, each writing only when
        /// its state matches. Other change types leave the area as it is.
        /// </summary>
        private void VideoStateChanged(List<Video> imageList, Camera camera, ChangeType changeType)
        {
            var image = imageList.Where(v => v.MacAddress == camera?.MacAddressFromDevice).FirstOrDefault();

            if (camera == null)
            {
                InitImageAreas();
                return;
            }

            if (image == null)
            {
                ClearImageAreas();
                ApplyCaptureCaptureUnsupportedImage(camera);
                return;
            }

            switch (changeType)
            {
                case ChangeType.Initial:
                    ClearImageAreas();
                    break;
                case ChangeType.Video:
                    ApplyUpdatedImage(image);
                    break;
                case ChangeType.ValueChanged:
                    ApplyUnconnectedImage(image, camera);
                    ApplyStandbyImage(image, camera);
                    ApplyConnectingImage(image, camera);
                    ApplySwitchingImage(image, camera);
                    // The other appliers skip capture-unsupported devices, so this call is what
                    // sets their status.
                    ApplyCaptureCaptureUnsupportedImage(camera);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only Unconnectable is handled here; every other state is left to video updates and
        /// UpdateCameraInfo.
        /// </summary>
        private void CameraStateChanged(Camera camera)
        {
            if (ImageArea != null && camera?.State == CameraState.Unconnectable && !IsCaptureUnsupportedDevice(camera))
            {
                ImageArea.CameraImage = null;
                ImageArea.VideoStatus = VideoStatus.Unconnected;
            }
        }

        /// <summary>
        /// Example: camera Id 3 gives "No.3:", while Id 0 gives an empty label. The address is the
        /// IPv4 text or empty, and the model is shown in brackets. The stored MAC address is what
        /// DispatchClickCenteringAction later searches by.
        /// </summary>
        private void UpdateCameraInfo(Camera camera, List<Video> imageList)
        {
            if (camera != null)
            {
                CameraNo = camera.Id != 0 ? $"No.{camera.Id}:" : string.Empty;
                Address = camera.CameraConnectionInformation?.Address?.V4 ?? "";
                ModelName = camera.CameraConnectionInformation != null ? $"[{camera.CameraConnectionInformation.ModelName}]" : string.Empty;
                _macAddress = camera.MacAddressFromDevice;
            }
            else
            {
                CameraNo = string.Empty;
                Address = string.Empty;
                ModelName = string.Empty;
                _macAddress = string.Empty;
            }

            if (ImageArea != null)
            {
                // A null camera yields Unset here, so the area is reset along with the labels.
                var videoStatus = ConvertCameraStateToVideoStatus(camera, imageList);
                ImageArea.UpdateMonitoredCamera(camera, null, null, 0, videoStatus, string.Empty, new Role(), 1, false);
            }
        }

        /// <summary>
        /// Null camera gives Unset and capture-unsupported devices give CaptureUnsupported before
        /// the list is read. Examples: Connectable with video Restored gives Connecting, with video
        /// Standby gives Standby, and with Fetched or no video gives Video; Unconnectable with
        /// video Connecting gives Connecting, otherwise Unconnected.
        /// </summary>
        private VideoStatus ConvertCameraStateToVideoStatus(Camera camera, List<Video> imageList)
        {
            if (camera == null) return VideoStatus.Unset;
            if (IsCaptureUnsupportedDevice(camera)) return VideoStatus.CaptureUnsupported;

            // Same lock object VideoReducer exposes, so reading the list here is serialized with
            // any other code holding it.
            lock (VideoReducer.ImageListLockObject)
            {
                var videoState = imageList.FirstOrDefault(i => i.MacAddress == camera.MacAddressFromDevice)?.State;
                return camera.State switch
                {
                    CameraState.Initial => VideoStatus.Connecting,
                    CameraState.Connecting => VideoStatus.Connecting,
                    CameraState.Connectable => videoState == FetchState.Restored 
                        || videoState == FetchState.SwitchIdle 
                        || videoState == FetchState.SwitchStandby 
                        ? VideoStatus.Connecting 
                        : videoState == FetchState.Standby 
                        ? VideoStatus.Standby : VideoStatus.Video,
                    CameraState.Standby => VideoStatus.Standby,
                    CameraState.Unconnectable => videoState == FetchState.Connecting
                        ? VideoStatus.Connecting
                        : VideoStatus.Unconnected,
                    CameraState.SwitchStandby => VideoStatus.SwitchStandby,
                    CameraState.SwitchIdle => VideoStatus.SwitchStandby,
                    _ => VideoStatus.Unconnected,
                };
            }
        }

        /// <summary>
        /// A camera with no DeviceType counts as supported. The three listed types get no live
        /// image, only the CaptureUnsupported status.
        /// </summary>
        private bool IsCaptureUnsupportedDevice(Camera camera)
        {
            if (camera?.DeviceType == null) return false;
            return camera.DeviceType.Type switch
            {
                ConnectionDeviceType.SYSTEM_CAMERA => true,
                ConnectionDeviceType.CEOS => true,
                ConnectionDeviceType.VIDEO_CAMERA => true,
                _ => false,
            };
        }
        /// <summary>
        /// Unset is used when no camera is selected, unlike ClearImageAreas, which shows
        /// Unconnected.
        /// </summary>
        private void InitImageAreas()
        {
            if (ImageArea != null)
            {
                ImageArea.CameraImage = null;
                ImageArea.VideoStatus = VideoStatus.Unset;
            }
        }

        private void ClearImageAreas()
        {
            if (ImageArea != null)
            {
                ImageArea.CameraImage = null;
                ImageArea.VideoStatus = VideoStatus.Unconnected;
            }
        }

        /// <summary>
        /// Only Fetched frames are drawn; any other state leaves the previous frame showing. The
        /// image is assigned before Draw so the new frame is what gets rendered.
        /// </summary>
        private void ApplyUpdatedImage(Video video)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                if (ImageArea != null && video.State == FetchState.Fetched)
                {
                    ImageArea.VideoStatus = VideoStatus.Video;
                    ImageArea.CameraImage = video.Image;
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

        /// <summary>
        /// SwitchStandby and SwitchIdle both display as SwitchStandby.
        /// </summary>
        private void ApplySwitchingImage(Video video, Camera camera)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                if (ImageArea != null)
                {
                    if (video.State == FetchState.SwitchStandby || video.State == FetchState.SwitchIdle)
                    {
                        if (!IsCaptureUnsupportedDevice(camera))
                        {
                            ImageArea.CameraImage = null;
                            ImageArea.VideoStatus = VideoStatus.SwitchStandby;
                        }
                    }
                }
            }
        }

        private void ApplyCaptureCaptureUnsupportedImage(Camera camera)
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
        /// The camera is found by the stored MAC address among cameras and overhead cameras, but
        /// PTZ info is looked up by Id in PtzInfos only. Nothing is dispatched without a camera, a
        /// shown image and PTZ info.
        /// </summary>
        private void DispatchClickCenteringAction(ClickedInfo clickedInfo)
        {
            var cameras = _store.GetState().DeviceState.Cameras;
            var overheadCameras = _store.GetState().DeviceState.OverheadCameras;
            var allCameras = cameras.Concat(overheadCameras);
            var camera = allCameras.FirstOrDefault(c => c.MacAddressFromDevice == _macAddress);

            if (camera != null && ImageArea != null)
            {
                var ptzInfoList = _store.GetState().DeviceState.PtzInfos;
                var opticsInfoList = _store.GetState().DeviceState.OverheadPtzInfos;
                var ptzInfo = ptzInfoList.FirstOrDefault(c => c.CameraId == camera.Id);

                var image = ImageArea.CameraImage;
                if (image == null || ptzInfo == null)
                {
                    return;
                }
                // Pixel size of the frame itself; ClickedInfo.ImageSize carries the on-screen area
                // size, so both go into the action.
                var imageSize = new Size(image.Width, image.Height);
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
        /// Gates OnMouseUp; ObservesProperty makes the command re-check this when it changes.
        /// </summary>
        private bool _canExecuteClickCentering = true;
        public bool CanExecuteClickCentering
        {
            get { return _canExecuteClickCentering; }
            set { SetProperty(ref _canExecuteClickCentering, value); }
        }

        private MonitoredCamera _imageArea;
        public MonitoredCamera ImageArea
        {
            get { return _imageArea; }
            set { SetProperty(ref _imageArea, value); }
        }

        private string _cameraNo = string.Empty;
        public string CameraNo
        {
            get { return _cameraNo; }
            set { SetProperty(ref _cameraNo, value); }
        }

        private string _address = string.Empty;
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }

        private string _modelName = string.Empty;
        public string ModelName
        {
            get { return _modelName; }
            set { SetProperty(ref _modelName, value); }
        }
        private DelegateCommand<ClickedInfo> _onMouseUp;
        /// <summary>
        /// Created once on first access and reused afterwards.
        /// </summary>
        public DelegateCommand<ClickedInfo> OnMouseUp =>
            _onMouseUp ?? (_onMouseUp = new DelegateCommand<ClickedInfo>((info) =>
            {
                DispatchClickCenteringAction(info);
            }, _ =>
            {
                return _canExecuteClickCentering;
            }).ObservesProperty(() => CanExecuteClickCentering));

        /// <summary>
        /// Written only by UpdateCameraInfo; empty until a camera has been handled.
        /// </summary>
        private string _macAddress = string.Empty;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly double _imageAreaWidth = 678;
    }
}
