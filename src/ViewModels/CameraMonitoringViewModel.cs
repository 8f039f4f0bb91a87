/*
 * Keeps six fixed preview tiles in step with the Redux store, where each tile's position (Order)
 * plus one is the virtual camera id it shows. Store subscriptions, each filtered with
 * DistinctUntilChanged on one slice of state, route changes to handlers. Video changes set tile
 * images and statuses, and camera, role and role-set changes rebuild every tile's camera, name and
 * role. A combined key refreshes the fail-safe options, and another decides whether to dispatch an
 * FPS-limit action. The view's size command caches the last measured size, so role or camera
 * refreshes can resize the tiles again without a new measurement.
 */
using NLog;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models;
using RoleSettingApp.Models.Reducers;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// Derives from BindableBase so that SetProperty raises change notifications for
    /// ListViewHeight, ListViewWidth and ImageAreas.
    /// </summary>
    public class CameraMonitoringViewModel : BindableBase
    {
        /// <summary>データ表示エリア横幅割り算</summary>
        private const uint DisPlayWidthMargine = 16;

        /// <summary>データ表示エリア縦幅割り算</summary>
        private const uint DisPlayHeightMargine = 18;
        /// <summary>
        /// Vertical layout of one tile row: a header, a role bar and a detail grid sit around the
        /// 16:9 image. The image is never narrower than MinImageAreaWidth, even if that overflows
        /// the space measured.
        /// </summary>
        private const double CameraHeaderHeight = 36.0;
        private const double RoleBarHeight = 40.0;
        private const double DetailGridBaseHeight = 112.0;
        private const double DetailGridMinHeight = 0.0;
        private const double DetailGridTopMargin = 2.0;
        private const double MinImageAreaWidth = 320.0;

        /// <summary>
        /// Placeholder sizes that hold only until the view first reports its size through
        /// OnListSizeChanged.
        /// </summary>
        private double _listViewHeight = 500;
        private double _listViewWidth = 500;
        private readonly IStore<State> _store;
        /// <summary>
        /// The last size reported by the view, kept so that ApplyChange can recompute tile sizes.
        /// _hasLastSize stays false until the first report.
        /// </summary>
        private ActualSize? _lastSize;
        private bool _hasLastSize;
        /// <summary>
        /// Reentrancy guard that keeps UpdateImageAreaSize from running again while it is already
        /// setting sizes.
        /// </summary>
        private bool _updatingSize;
        private const double RowGap = 8.0;
        private const int OffsetFromOrderToId = 1; // IDは1から始まるので
        private DelegateCommand<ActualSize>? _onListSizeChaged;
        /// <summary>
        /// Inputs from the previous SyncFpsLimitSetting call, compared against the next call. They
        /// are meaningful only once _hasPreviousFpsLimitInputs is true.
        /// </summary>
        private bool _hasPreviousFpsLimitInputs;
        private MachineStatus _previousMcoStatus;
        private FpsStatus? _previousScoreStatus;
        private int _previousActiveRoleSetId;
        private bool _previousIsSamePc;

        /// <summary>監視画像アイテムリスト</summary>
        private ObservableCollection<MonitoredCamera> _imageAreas = new();


        public CameraMonitoringViewModel(IStore<State> store)
        {
            // Each subscription below fires only when its selected key differs from the previous
            // one. List-valued keys compare by reference, so replacing a list triggers a refresh
            // and changing a list in place does not.
            _store = store;

            // 表示エリアの作成
            for (int i = 0; i < 6; i++)
            {
                // Tile i gets Order i and virtual camera id i + 1 and starts as Unconnected with
                // no camera. The tiles exist before the subscriptions below, so the current state
                // each of them replays on subscribing reaches the tiles.
                ImageAreas.Add(new MonitoredCamera(store, null, null, null, i, VideoStatus.Unconnected, string.Empty, null, i + OffsetFromOrderToId, false)); // 順番とIDを同期
            }

            // Videoの差分監視
            _store
                .DistinctUntilChanged(x => x.VideoState)
                .Subscribe(state => {
                    // Passes ChangeType through so that only the work for that kind of video
                    // change is done.
                    VideoStateChanged(state.VideoState.ImageList, state.DeviceState.Cameras, state.VideoState.ChangeType);
                });

            // Cameraの差分監視
            _store
                .DistinctUntilChanged(x => x.DeviceState.Cameras)
                .Subscribe(state =>
                {
                    // ApplyChange runs first, then CameraStateChanged, so unconnectable cameras
                    // end up Unconnected with no image even if ApplyChange set another status.
                    ApplyChange(state.DeviceState.Cameras, state.McoState.Roles, state.McoState.ActiveRoleSet.Id, state.McoState.VirtualCameras, state.McoState.RoleSets, state.VideoState.ImageList);
                    CameraStateChanged(state.DeviceState.Cameras);
                });

            // Roleの差分監視
            _store
                .DistinctUntilChanged(x => x.McoState.Roles)
                .Subscribe(state => ApplyChange(state.DeviceState.Cameras, state.McoState.Roles, state.McoState.ActiveRoleSet.Id, state.McoState.VirtualCameras, state.McoState.RoleSets, state.VideoState.ImageList));

            // VirtualCameraの差分監視
            _store
                .DistinctUntilChanged(x => x.McoState.VirtualCameras)
                .Subscribe(state => ApplyChange(state.DeviceState.Cameras, state.McoState.Roles, state.McoState.ActiveRoleSet.Id, state.McoState.VirtualCameras, state.McoState.RoleSets, state.VideoState.ImageList));

            // RoleSetの差分監視
            _store
                .DistinctUntilChanged(x => x.McoState.RoleSets)
                .Subscribe(state => ApplyChange(state.DeviceState.Cameras, state.McoState.Roles, state.McoState.ActiveRoleSet.Id, state.McoState.VirtualCameras, state.McoState.RoleSets, state.VideoState.ImageList));

            // Changes to the active role set id and to the machine status also re-run the full
            // tile refresh.
            _store
                .DistinctUntilChanged(x => x.McoState.ActiveRoleSet.Id)
                .Subscribe(state => ApplyChange(state.DeviceState.Cameras, state.McoState.Roles, state.McoState.ActiveRoleSet.Id, state.McoState.VirtualCameras, state.McoState.RoleSets, state.VideoState.ImageList));

            _store
                .DistinctUntilChanged(x => x.McoState.Status)
                .Subscribe(state => ApplyChange(state.DeviceState.Cameras, state.McoState.Roles, state.McoState.ActiveRoleSet.Id, state.McoState.VirtualCameras, state.McoState.RoleSets, state.VideoState.ImageList));

            // The anonymous key compares member by member, so the fail-safe refresh runs when any
            // one of these values or list references changes.
            _store
                .DistinctUntilChanged(x => new
                {
                    Status = x.McoState.Status,
                    Id = x.McoState.ActiveRoleSet.Id,
                    RoleSetList = x.RoleSetSettingState.RoleSetList,
                    RoleList = x.RoleSettingState.RoleList,
                    CompositionAdjustment = x.McoState?.AdjustmentMethod?.CompositionAdjustment,
                    Cameras = x.DeviceState.Cameras,
                })
                .Subscribe(state => ApplyFailSafeChange(state.McoState.Status, state.McoState.ActiveRoleSet.Id, state.RoleSetSettingState.RoleSetList, state.RoleSettingState.RoleList, state.McoState?.AdjustmentMethod?.CompositionAdjustment, state.DeviceState.Cameras));

            // IsFpsLimited is part of the key, so the store state produced by this handler's own
            // dispatch calls it again. With unchanged inputs, that call stops at the equality
            // check.
            _store
                .DistinctUntilChanged(x => new
                {
                    McoStatus = x.McoState.Status,
                    ScoreStatus = x.McoState.Performance.Score.Status,
                    ActiveRoleSetId = x.McoState.ActiveRoleSet.Id,
                    IsSamePc = x.ApplicationState.IsSamePc,
                    IsFpsLimited = x.ApplicationState.IsFpsLimited,
                })
                .Subscribe(state => SyncFpsLimitSetting(
                    state.McoState.Status,
                    state.McoState.Performance.Score.Status,
                    state.McoState.ActiveRoleSet.Id,
                    state.ApplicationState.IsFpsLimited,
                    state.ApplicationState.IsSamePc));

        }

        public double ListViewHeight { get { return _listViewHeight; } set => SetProperty(ref _listViewHeight, value); }
        public double ListViewWidth { get { return _listViewWidth; } set => SetProperty(ref _listViewWidth, value); }

        // View側のActionBehaviorを使った色々なデータの取得/反映用
        public DelegateCommand<ActualSize> OnListSizeChanged => _onListSizeChaged ??= new DelegateCommand<ActualSize>(ChangeListItemSize);

        public ObservableCollection<MonitoredCamera> ImageAreas { get => _imageAreas; set => SetProperty(ref _imageAreas, value); } // 表示エリアリスト

        /// <summary>
        /// ListView高さ変更
        /// </summary>
        /// <param name="size"></param>
        private void ChangeListItemSize(ActualSize size)
        {
            // Stored before resizing so that later refreshes from ApplyChange can reuse this size.
            _lastSize = size;
            _hasLastSize = true;

            UpdateImageAreaSize();
        }

        private void UpdateImageAreaSize()
        {
            // Nothing is sized until the view has reported a real, positive size at least once.
            if (!_hasLastSize)
            {
                return;
            }
            if (_updatingSize)
            {
                return;
            }
            if (_lastSize is null || _lastSize.Width <= 0.0 || _lastSize.Height <= 0.0)
            {
                return;
            }

            _updatingSize = true;
            try
            {
                // Example: a reported size of 1000×800 gives a list of 984×782. The width limit is
                // (984 − 16) / 3 − 2 ≈ 320.7 and the height limit is about 353.8. The smaller
                // value, 320.7, is above the 320 minimum, so each tile becomes 320.7 × 180.4.
                ListViewHeight = Math.Max(0.0, _lastSize.Height - DisPlayHeightMargine);
                ListViewWidth = Math.Max(0.0, _lastSize.Width - DisPlayWidthMargine);

                var maxWidthByWidth = CalculateListViewSize(ListViewWidth);
                var maxWidthByHeight = CalculateMaxImageWidthFromHeight(ListViewHeight);

                // The smaller of the two limits keeps three tiles per row and two rows in view.
                // The MinImageAreaWidth floor then wins over both limits.
                var width = Math.Max(MinImageAreaWidth, Math.Min(maxWidthByWidth, maxWidthByHeight));
                SetImageAreaSize(width);
            }
            finally
            {
                // Reset in finally so that an exception while setting sizes does not block later
                // resizes.
                _updatingSize = false;
            }
        }

        private double CalculateMaxImageWidthFromHeight(double listViewHeight)
        {
            // Two rows of three tiles hold the six tiles created in the constructor.
            var rows = 2;
            if (rows <= 0)
            {
                return 0.0;
            }

            // Space left for the image is the row height minus the reserved header, role bar and
            // detail height. That reserve is clamped between 76 and 188. Example: a row of 387
            // gives 387 − 180 = 207, clamped to 188, leaving an image height of 199 and a width of
            // 199 × 16 / 9 ≈ 353.8. A row of 250 reserves only 76, leaving 174 and a width of
            // about 309.3.
            double rowMeasured = (listViewHeight - (RowGap * (rows - 1))) / rows;
            var controlHeight = CameraHeaderHeight + RoleBarHeight;
            var maxReservedHeight = controlHeight + DetailGridBaseHeight;
            var reservedSpace = rowMeasured - 180.0;
            var reservedHeight = Math.Max(controlHeight, Math.Min(maxReservedHeight, reservedSpace));
            var imageAreaHeight = rowMeasured - reservedHeight;
            if (imageAreaHeight <= 0.0)
            {
                return 0.0;
            }
            return (imageAreaHeight * 16.0) / 9.0;
        }

        private double CalculateListViewSize(double listViewWidth)
        {
            // ３の動画エリア＋左右のマージン分
            var margin = 8;
            // Removes an 8-unit margin on each side, splits the rest into three columns, and
            // subtracts 2 from each column.
            return (listViewWidth - margin * 2) / 3 - 2;
        }

        private void VideoStateChanged(List<Video> imageList, List<Camera> cameras, ChangeType changeType)
        {
            // Increased, Restored and Decreased fall through to no action here, and so does any
            // value not listed.
            switch (changeType)
            {
                case ChangeType.Video:
                    // 更新された映像を反映する
                    ApplyUpdatedImage(imageList);
                    break;
                case ChangeType.ValueChanged:
                    // Each Apply step changes only the tiles whose device MAC matches a video in
                    // its fetch state. Capture-unsupported devices are set last, matched by
                    // DeviceId, so their tiles end as CaptureUnsupported.
                    ApplyUnconnectedImage(imageList, cameras);
                    ApplyStandbyImage(imageList, cameras);
                    ApplyConnectingImage(imageList, cameras);
                    ApplySwitchingImage(imageList, cameras);
                    ApplyCaptureCaptureUnsupportedImage(cameras);
                    break;
                case ChangeType.Initial:
                    ClearImageAreas();
                    break;
                case ChangeType.Increased:
                case ChangeType.Restored:
                case ChangeType.Decreased:
                    break;
            }
        }

        private void CameraStateChanged(List<Camera> cameraList)
        {
            // Tiles are matched by DeviceId here, not by MAC. System cameras are skipped so that
            // they keep the CaptureUnsupported status.
            var unconnected = cameraList
                .Where(v => v.State == CameraState.Unconnectable && !IsCaptureUnsupportedDevice(v))
                .ToList();
            ImageAreas
                .Where(a => unconnected.Any(u => u.Id == a.DeviceId))
                .ToList()
                .ForEach(a =>
                {
                    a.CameraImage = null;
                    a.VideoStatus = VideoStatus.Unconnected;
                });
        }

        private void ApplyChange(List<Camera> cameraList, List<Role> roleList, int roleSetId, List<VirtualCamera> virtualCameraList, List<RoleSet> roleSetList, List<Video> imageList)
        {
            // Returns without touching any tile if a needed list is missing, so tiles keep their
            // last values.
            if (cameraList is null || roleList is null || virtualCameraList is null || roleSetList is null || ImageAreas is null)
            {
                return;
            }
            foreach (var area in ImageAreas)
            {
                int virtualCameraId = area.Order + OffsetFromOrderToId;
                // Looks up which role the active role set assigns to this tile's virtual camera
                // id.
                var relationshipDiagram = roleSetList?
                    .FirstOrDefault(rs => rs.Id == roleSetId)?
                    .RelationshipsDiagram?
                    .FirstOrDefault(rd => rd.VirtualCameraId == virtualCameraId);
                // With no assignment in the diagram, the tile gets an empty new Role. With an
                // assignment whose role id is absent from roleList, it gets null.
                Role? assignedRole = relationshipDiagram is not null
                    ? roleList.FirstOrDefault(rs => rs.Id == relationshipDiagram.RoleId)
                    : new Role();
                // The camera for a tile is whichever device is bound to the same virtual camera
                // id. The first match is used.
                Camera? camera = cameraList.Where(w => w.VirtualCameraId == virtualCameraId).FirstOrDefault();

                MonitoredCamera? another = null;
                MonitoredCamera? self = null;
                var videoStatus = ConvertCameraStateToVideoStatus(camera, imageList);
                string virtualCameraName = string.Empty;

                if (camera is not null)
                {
                    string? targetMacAddress = camera?.MacAddressFromDevice;
                    // Finds the tile already showing this device's MAC address, which may be this
                    // tile itself. It is passed with self to UpdateMonitoredCamera.
                    another = _imageAreas.FirstOrDefault(a => a.MacAddress == targetMacAddress);
                    self = area;
                    virtualCameraName = virtualCameraList?.Where(v => v.Id == camera?.VirtualCameraId).Select(s => s.CameraName).FirstOrDefault() ?? string.Empty;
                }
                else
                {
                    // With no bound camera, the tile still shows the name configured for its
                    // virtual camera id, or an empty string if none is found.
                    virtualCameraName = virtualCameraList?.Where(v => v.Id == virtualCameraId).Select(s => s.CameraName).FirstOrDefault() ?? string.Empty;
                }

                area.UpdateMonitoredCamera(camera, another, self,area.Order, videoStatus, virtualCameraName, assignedRole, virtualCameraId, false);
            }

            // Role and camera changes can alter tile content, so sizes are recomputed from the
            // cached view size.
            UpdateImageAreaSize();
        }

        private void SyncFpsLimitSetting(
            MachineStatus status,
            FpsStatus? fpsStatus,
            int activeRoleSetId,
            bool isFpsLimited,
            bool isSamePc)
        {
            // Limiting is wanted only while the machine is Running, its performance score reports
            // Unstable and the application shares the PC.
            var shouldBeLimited = status == MachineStatus.Running
                && fpsStatus == FpsStatus.Unstable
                && isSamePc;
            
            bool isRecoveredFromLimitation = false;
            bool isRecoveredInputsSame = false;

            // On the first call there is no history, so both recovery flags stay false and only
            // the equality check below decides.
            if (_hasPreviousFpsLimitInputs)
            {   
                var isFpsStatusChanged = _previousScoreStatus != fpsStatus;
                var isMcoStatusChanged = _previousMcoStatus != status;
                var isActiveRoleSetIdChanged = _previousActiveRoleSetId != activeRoleSetId;
                var isIsSamePcChanged = _previousIsSamePc != isSamePc;

                // True when the FPS status is the only input that moved since the previous call.
                isRecoveredInputsSame = isFpsStatusChanged &&
                                        !isMcoStatusChanged &&
                                        !isActiveRoleSetIdChanged &&
                                        !isIsSamePcChanged;

                isRecoveredFromLimitation = _previousScoreStatus == FpsStatus.Unstable && fpsStatus == FpsStatus.Stable;
            }

            _hasPreviousFpsLimitInputs = true;
            _previousMcoStatus = status;
            _previousScoreStatus = fpsStatus;
            _previousActiveRoleSetId = activeRoleSetId;
            _previousIsSamePc = isSamePc;

            // Keeps an active limit when the score alone recovers from Unstable to Stable.
            // Example: (Running, Unstable, set 3, same PC) followed by (Running, Stable, set 3,
            // same PC) leaves the limit on. If the role set also changes, the limit is lifted.
            if (isFpsLimited && isRecoveredInputsSame && isRecoveredFromLimitation)
            {
                return;
            }

            // Dispatches only when the wanted value differs from the store's current IsFpsLimited.
            if (shouldBeLimited == isFpsLimited)
            {
                return;
            }

            LogManager.GetCurrentClassLogger().Info($"☆★☆★ IsFpsLimited={shouldBeLimited} (status={status}, fpsStatus={fpsStatus}, activeRoleSetId={activeRoleSetId}, isSamePc={isSamePc})");
            _store.Dispatch(new FpsLimitedSettingAction
            {
                IsFpsLimited = shouldBeLimited,
            });
        }

        private void ApplyFailSafeChange(MachineStatus status, int activeRoleSetId, List<RoleSet> roleSetList, List<Role> roleList, Composition? composition, List<Camera> deviceList)
        {
            if (roleSetList is null || roleList is null || ImageAreas is null)
            {
                return;
            }

            foreach (var area in ImageAreas)
            {
                int virtualCameraId = area.Order + OffsetFromOrderToId;
                // SingleOrDefault means more than one matching role set, relationship, role or
                // camera throws instead of picking one. A missing relationship leaves
                // currentRoleId null.
                var currentRoleId = roleSetList?
                                        .SingleOrDefault(rs => rs.Id == activeRoleSetId)?
                                        .RelationshipsDiagram.SingleOrDefault(rd => rd.VirtualCameraId == virtualCameraId)?
                                        .RoleId;
                var assignedRole = roleList.SingleOrDefault(r => r.Id == currentRoleId);
                var crop = deviceList.SingleOrDefault(r => r.VirtualCameraId == virtualCameraId)?.Crop;

                // A null Crop counts as false, and only the Frame composition counts as true for
                // the fail-safe parameters.
                area.UpdateFailSafeParams(assignedRole, composition == Composition.Frame);
                area.UpdateFailSafeVisibility(status, assignedRole, crop == true);
                area.UpdateFailSafeEnabled(assignedRole);
            }
        }

        private VideoStatus ConvertCameraStateToVideoStatus(Camera? camera, List<Video> imageList)
        {
            // Tiles without a bound camera are Unset. System cameras are CaptureUnsupported
            // whatever their connection state.
            if (camera is null)
            {
                return VideoStatus.Unset;
            }

            if (IsCaptureUnsupportedDevice(camera))
            {
                return VideoStatus.CaptureUnsupported;
            }

            // Reads the image list under the same VideoReducer lock that the image Apply methods
            // take.
            lock (VideoReducer.ImageListLockObject)
            {
                var state = imageList.FirstOrDefault(i => i.MacAddress == camera.MacAddressFromDevice)?.State;
                // Connectable maps through the device's fetch state: Restored, SwitchIdle,
                // SwitchStandby and Connecting give Connecting, Standby gives Standby, and
                // anything else gives Unset. Unconnectable shows Connecting only while the fetch
                // state is still Connecting.
                return camera.State switch
                {
                    CameraState.Initial => VideoStatus.Connecting,
                    CameraState.Connecting => VideoStatus.Connecting,
                    CameraState.Connectable => state == FetchState.Restored
                                                || state == FetchState.SwitchIdle
                                                || state == FetchState.SwitchStandby
                                                || state == FetchState.Connecting
                                                    ? VideoStatus.Connecting : state == FetchState.Standby
                                                    ? VideoStatus.Standby : VideoStatus.Unset,
                    CameraState.Standby => VideoStatus.Standby,
                    CameraState.Unconnectable => state == FetchState.Connecting ? VideoStatus.Connecting : VideoStatus.Unconnected,
                    CameraState.SwitchStandby => VideoStatus.SwitchStandby,
                    CameraState.SwitchIdle => VideoStatus.SwitchStandby,
                    _ => VideoStatus.Unconnected,
                };
            }
        }

        private bool IsCaptureUnsupportedDevice(Camera? camera)
        {
            // A device counts as capture-unsupported only when its type is SYSTEM_CAMERA. A null
            // camera or a null DeviceType gives false.
            return camera?.DeviceType is not null && camera.DeviceType.Type == ConnectionDeviceType.SYSTEM_CAMERA;
        }

        private void ClearImageAreas()
        {
            foreach (var area in ImageAreas)
            {
                // Resets every tile to no camera and Unconnected but keeps its Order and its Order
                // + 1 virtual camera id.
                area.UpdateMonitoredCamera(null, null, null,area.Order, VideoStatus.Unconnected, string.Empty, null, area.Order + OffsetFromOrderToId, false);
            }
        }

        private void ApplyUpdatedImage(List<Video> videos)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                // Only Fetched videos carry a new frame. Every tile whose MAC matches gets the
                // image, the Video status and a redraw, so one device shown on two tiles updates
                // both.
                videos.Where(v => v.State == FetchState.Fetched)
                    .ToList().ForEach(v =>
                {
                    if (v is not null)
                    {
                        ImageAreas.Where(a => a.MacAddress == v.MacAddress).ToList().ForEach(t =>
                        {
                            t.VideoStatus = VideoStatus.Video;
                            t.CameraImage = v.Image;
                            t.Draw();
                        });
                    }
                });
            }
        }

        private void ApplyUnconnectedImage(List<Video> videos, List<Camera> cameras)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                // Videos whose MAC has no camera in the list pass through here, because a null
                // camera is not capture-unsupported.
                var unconnected = videos.Where(v => v.State == FetchState.Unconnected
                    && !IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();
                ImageAreas.Where(a => unconnected.Any(u => u.MacAddress == a.MacAddress))
                    .ToList().ForEach(a =>
                    {
                        a.CameraImage = null;
                        a.VideoStatus = VideoStatus.Unconnected;
                    });
            }
        }

        private void ApplyStandbyImage(List<Video> videos, List<Camera> cameras)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                var standby = videos.Where(
                    v => v.State == FetchState.Standby
                    && !IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();
                ImageAreas.Where(a => standby.Any(u => u.MacAddress == a.MacAddress))
                    .ToList().ForEach(a =>
                    {
                        a.CameraImage = null;
                        a.VideoStatus = VideoStatus.Standby;
                    });
            }
        }

        private void ApplySwitchingImage(List<Video> videos, List<Camera> cameras)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                var switchIdle = videos.Where(
                    v => (v.State == FetchState.SwitchStandby || v.State == FetchState.SwitchIdle)
                    && !IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();
                ImageAreas.Where(a => switchIdle.Any(u => u.MacAddress == a.MacAddress))
                    .ToList().ForEach(a =>
                    {
                        a.CameraImage = null;
                        a.VideoStatus = VideoStatus.SwitchStandby;
                    });
            }
        }


        private void ApplyCaptureCaptureUnsupportedImage(List<Camera> cameras)
        {
            // Matched by DeviceId against the camera list, and without taking the image list lock,
            // because no video data is read.
            ImageAreas.Where(a => IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.Id == a.DeviceId))).ToList().ForEach(a =>
            {
                a.CameraImage = null;
                a.VideoStatus = VideoStatus.CaptureUnsupported;
            });
        }

        private void SetImageAreaSize(double width)
        {
            // All six tiles share one width. The height always follows the 16:9 ratio, so a width
            // of 320 gives 180.
            ImageAreas.ToList().ForEach(a =>
            {
                a.ImageAreaWidth = width;
                a.ImageAreaHeight = (width * 9) / 16;    // 16:9固定
            });
        }
 
        private void ApplyConnectingImage(List<Video> videos, List<Camera> cameras)
        {
            lock (VideoReducer.ImageListLockObject)
            {
                var connecting = videos.Where(v => v.State == FetchState.Connecting
                    && !IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();
                ImageAreas.Where(a => connecting.Any(u => u.MacAddress == a.MacAddress))
                    .ToList().ForEach(a =>
                    {
                        a.CameraImage = null;
                        a.VideoStatus = VideoStatus.Connecting;
                    });
            }
        }
    }
}
