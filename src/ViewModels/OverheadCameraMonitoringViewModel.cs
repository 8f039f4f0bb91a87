/*
 * Drives the overhead monitoring panel: two fixed MonitoredCamera tiles for overhead cameras 1 and
 * 2, whose status, image and size are set from here. The constructor subscribes to three store
 * slices. Device changes rebind each tile to the camera whose id is its order plus one and derive
 * a status from camera and video state. Video changes paint fetched frames, stamp placeholder
 * statuses or reset the tiles. The view reports its list size through OnListSizeChanged, and tile
 * size is recomputed from the last report, both on each report and after every device-driven
 * rebind.
 */
using Prism.Commands;
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using Redux;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using RoleSettingApp.Actions;
using RoleSettingApp.Interactions;
using RoleSettingApp.Properties;
using System.Reactive.Linq;
using RoleSettingApp.Models.Reducers;

namespace RoleSettingApp.ViewModels
{
	public class OverheadCameraMonitoringViewModel : BindableBase
	{
		//-------------------------
		// Constant declaration
		//-------------------------
		/// <summary>
		/// A constant that indicates that the overhead camera is used.
		/// </summary>
		private const uint DisplayCamera = 2;
		/// <summary>
		/// The width margin for the monitoring unit display.
		/// This is the margin amount for the scroll bar.
		/// </summary>
		private const uint DisPlayWidthMargine = 16;
		/// <summary>
		/// The height margin for the monitoring unit display.
		/// This is the margin amount for the scroll bar.
		/// </summary>
		private const uint DisPlayHeightMargine = 18;
		/// <summary>
		/// Aspect ratio (width : height) of the image area.
		/// Used to calculate the width/height to fit within the available size.
		/// </summary>
		private const double AspectW = 16.0;
		/// <summary>
		/// Together with AspectW this gives the 16:9 ratio; SetImageAreaSize computes height =
		/// width * 9 / 16 and CalculateMaxWidthFromHeight computes width = height * 16 / 9 from
		/// these two.
		/// </summary>
		private const double AspectH = 9.0;
		/// <summary>
		/// Height of the header text area displayed above the CameraImageArea.
		/// Used to correctly compute the maximum width that fits the ListViewHeight.
		/// This is equivalent to the Height of the TextBlock in the XAML.
		/// </summary>
		private const double HeaderHeight = 21.0;
		/// <summary>
		/// Safety margin used to compute the maximum inner image height
		/// so arithmetic does not exceed the available height due to rounding.
		/// </summary>
		private const double SafePaddingY = 2.0;
		/// <summary>
		/// An offset value for setting from the list order to overhead camera id.
		/// </summary>
		private const int OffsetFromOrderToId = 1;

		//-------------------------
		// Property declaration
		//-------------------------
		readonly IStore<State> _store;

        /// <summary>Last observed list size from the View. Used when ImageAreaWidth changes to recompute ListViewHeight.</summary>
        private ActualSize? _lastSize;
        /// <summary>Indicates whether _lastSize has been initialized from OnListSizeChanged (even if Height is 0 / not yet measured).</summary>
        private bool _hasLastSize;
        /// <summary>Guards re-entrancy while updating size values.</summary>
        private bool _updatingSize;
        
        /// <summary>
        /// Cached OnListSizeChanged command, created on first read so the view binds to one
        /// instance.
        /// </summary>
        private DelegateCommand<ActualSize>? _onListSizeChaged;
		private bool _isDetectionVisualizationOn;

		//-------------------------
		// Accessor declaration
		//-------------------------
		/// <summary>
		/// Height of ListView.
		/// </summary>
		public double ListViewHeight
		{
			get { return _listViewHeight; }
			set { SetProperty(ref _listViewHeight, value); }
		}
		/// <summary>
		/// Initial value used until the view first reports a positive size; UpdateImageAreaSize
		/// then overwrites it with the measured height minus 18.
		/// </summary>
		private double _listViewHeight = 200.0;

		/// <summary>
		/// Width of ListView.
		/// </summary>
		public double ListViewWidth
		{
			get { return _listViewWidth; }
			set { SetProperty(ref _listViewWidth, value); }
		}
		/// <summary>
		/// Initial value until the first positive size report replaces it with the measured width
		/// minus 16.
		/// </summary>
		private double _listViewWidth = 500.0;

		//-------------------------
		// Command declaration
		//-------------------------
		public DelegateCommand<ActualSize> OnListSizeChanged
		{
			get
			{
				return _onListSizeChaged ?? (_onListSizeChaged = new DelegateCommand<ActualSize>(ChangeListItemSize));
			}
		}

		/// <summary>
		/// List of images.
		/// </summary>
		public ObservableCollection<MonitoredCamera> ImageAreas
		{
			get { return _imageAreas; }
			set { SetProperty(ref _imageAreas, value); }
		}
		/// <summary>
		/// Holds the two tiles added in the constructor; the code here updates those objects in
		/// place rather than adding or removing items.
		/// </summary>
		private ObservableCollection<MonitoredCamera> _imageAreas = new ObservableCollection<MonitoredCamera>();

		/// <summary>
		/// Whether to draw the analysis result.
		/// </summary>
		public bool IsDetectionVisualizationOn
		{
			get => _isDetectionVisualizationOn;
			set
			{
				SetProperty(ref _isDetectionVisualizationOn, value);
			}
        }

        //-------------------------
        // Static method declaration
        //-------------------------
        /// <summary>
        /// Computes the maximum inner video width satisfying:
        ///   height = width * 9 / 16
        ///   listViewHeight = height + HeaderHeight + SafePaddingY
        /// </summary>
        /// <param name="listViewHeight">Total height available from the View (ListViewHeight).</param>
        /// <returns>Maximum inner width, or 0 if invalid/would be negative.</returns>
        static double CalculateMaxWidthFromHeight(double listViewHeight)
        {
            // Example: a height of 382 leaves 382 - 21 - 2 = 359 for video, giving 359 * 16 / 9 ≈
            // 638.2; any height of 23 or less returns 0.
            var allowedVideoHeight = listViewHeight - HeaderHeight - SafePaddingY;
            if (allowedVideoHeight <= 0) return 0.0;

            // width = height * 16 / 9
            return allowedVideoHeight * AspectW / AspectH;
        }

        //-------------------------
        // Constructor declaration
        //-------------------------
        /// <summary>
        /// Class constructor.
        /// </summary>
        public OverheadCameraMonitoringViewModel(IStore<State> store)
		{
			_store = store;
			// The first tile has order 0 and overhead camera id 1; it starts with no camera,
			// Unconnected status and an empty label, and stays a placeholder until ApplyChange
			// binds it. Both tiles exist before the subscriptions below, so the current state each
			// of them replays on subscribing reaches the tiles.
			ImageAreas.Add(
				new MonitoredCamera(store,
					                  null,
					                  null,
					                  null,
					                  0,
					                  VideoStatus.Unconnected,
					                  string.Empty,
					                  null,
					                  OffsetFromOrderToId,
					                  false));
			// Second tile: order 1 maps to id 2. The orders must stay 0 and 1 because ApplyChange
			// derives each camera id from order plus OffsetFromOrderToId.
			ImageAreas.Add(
				new MonitoredCamera(store,
					                  null,
					                  null,
					                  null,
					                  1,
					                  VideoStatus.Unconnected,
					                  string.Empty,
					                  null,
					                  1 + OffsetFromOrderToId,
					                  false));
			// DistinctUntilChanged compares each VideoState with the previous one using its
			// default equality, so the handler runs only when a different VideoState arrives; it
			// also passes the current overhead camera list for MAC matching.
			_store.DistinctUntilChanged(state => state.VideoState).Subscribe(
				state =>
				{
					VideoStateChanged(state.VideoState.ImageList, state.DeviceState.OverheadCameras, state.VideoState.ChangeType);
				});
			// CameraStateChanged runs after ApplyChange, so its Unconnected status and cleared
			// image are the last values written for unconnectable cameras.
			_store.DistinctUntilChanged(state => state.DeviceState.OverheadCameras).Subscribe(
				state =>
				{
					ApplyChange(state.DeviceState.OverheadCameras, state.VideoState.ImageList);
                    CameraStateChanged(state.DeviceState.OverheadCameras);
                });
			_store.DistinctUntilChanged(state => state.ApplicationState.IsDetectionVisualizationVisible).Subscribe(
				state =>
				{
					IsDetectionVisualizationVisibleChanged(state.ApplicationState.IsDetectionVisualizationVisible);
				});
		}

        //-------------------------
        // Event handler declaration
        //-------------------------
        /// <summary>
        /// Occurs when the IsDetectionVisualizationOn property changes.
        /// </summary>
        /// <remarks>When IsDetectionVisualizationVisible is changed, all MonitoredCamera's IsDetectionVisualization will be changed.
        /// <seealso cref="IsDetectionVisualizationVisibleChanged"/></remarks>
        /// <param name="isVisible">Whether visualization is ordered.</param>
        private void IsDetectionVisualizationVisibleChanged(bool isVisible)
		{
			// Only stores the flag and raises PropertyChanged; the tiles are not touched here.
			IsDetectionVisualizationOn = isVisible;
		}

		/// <summary>
		/// Handler for when the size of the image area is changed.
		/// </summary>
		/// <param name="size">Changed size.</param>
		private void ChangeListItemSize(ActualSize size)
		{
			// The size and the flag are stored even when the size is zero, so the latest report is
			// kept for the recomputation after ApplyChange.
			_lastSize = size;
			_hasLastSize = true;

			UpdateImageAreaSize();
		}

		private void UpdateImageAreaSize()
		{
			// Do not run before ListView has been measured.
			if (!_hasLastSize) return;

			// Prevent infinite recursion when writing bound properties from ViewModel.
			if (_updatingSize) return;

			// A null or non-positive width or height means the view is not laid out yet; sizing is
			// skipped and the current tile sizes stay.
			if (_lastSize == null || _lastSize.Width <= 0 || _lastSize.Height <= 0) return;

			// Set inside try and cleared in finally, so an exception during sizing cannot leave
			// later updates blocked.
			_updatingSize = true;
			
			try
			{
				// Set list dimensions from View, minus scroll bar margin.
				ListViewHeight = Math.Max(0, _lastSize.Height - DisPlayHeightMargine);
				// Subtracts 16 from the reported width. Example for a 1000 x 400 report: height
				// 382, width 984, width fit (984 - 8) / 2 - 2 = 486, height limit ≈ 638.2, so each
				// tile gets 486 x 273.375.
				ListViewWidth = Math.Max(0, _lastSize.Width - DisPlayWidthMargine);

				// Compute the image width that fits within ListItem width.
				var fit = CalculateListViewSize(ListViewWidth);
				
				// Compute maximum width that satisfies the height constraint.
				var maxWidth = CalculateMaxWidthFromHeight(ListViewHeight);

				// Use the smaller value to stay within both constraints.
				var width = Math.Min(fit, maxWidth);

				// With a 1000 x 250 report the height limit wins instead: 232 - 23 = 209 gives
				// width ≈ 371.6, smaller than the 486 fit, so each tile becomes about 371.6 x 209.
				SetImageAreaSize(width);
			}
			finally
			{
				_updatingSize = false;
			}
		}

		/// <summary>
		/// Compute the width of the CameraImageArea that is placed inside the ListViewItem.
		/// </summary>
		/// <param name="listViewWidth"></param>
		private double CalculateListViewSize(double listViewWidth)
		{
			var listItemMargine = 8;
			// Subtracts an 8-unit list margin, splits the rest evenly by DisplayCamera (2), then
			// takes 2 off each share; narrow lists can yield a negative value, which
			// SetImageAreaSize clamps to 0.
			var listItemWidth = (listViewWidth - listItemMargine) / DisplayCamera;
			var imageAreaWidth = listItemWidth - 2;
			return imageAreaWidth;
		}

		/// <summary>
		/// Video state change processing.
		/// </summary>
		/// <param name="imageList">Changed video list.</param>
		/// <param name="cameras">Camera list.</param>
		/// <param name="changeType">Change type.</param>
		private void VideoStateChanged(List<Video> imageList, List<Camera> cameras, ChangeType changeType)
		{
			// ChangeType tells which part of the video state moved; Increased, Restored and
			// Decreased, like unknown values, change nothing here.
			switch (changeType)
			{
				case ChangeType.Video:
					// Processing when a video part is changed.
					ApplyUpdatedImage(imageList);
					break;
				// Each Apply step below overwrites the tiles it matches, so when one tile matches
				// several steps the later status wins; capture-unsupported runs last and therefore
				// takes precedence over all video-derived placeholders.
				case ChangeType.ValueChanged:
					// Processing when a value is changed.
					// Apply unconnected image.
					ApplyUnconnectedImage(imageList, cameras);
					// Apply standby image.
					ApplyStandbyImage(imageList, cameras);
					// Apply connecting image.
					ApplyConnectingImage(imageList, cameras);
					// Apply switching image.
					ApplySwitchingImage(imageList, cameras);
					// Apply capture unsupported image.
					ApplyCaptureCaptureUnsupportedImage(cameras);
					break;
				// Initial resets both tiles to an empty, unconnected placeholder instead of
				// reading the new image list.
				case ChangeType.Initial:
					// Processing when all images are changed.
					ClearImageAreas();
					break;
				case ChangeType.Increased:
				case ChangeType.Restored:
				case ChangeType.Decreased:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Image state change processing.
		/// </summary>
		/// <param name="cameraList">Changed camera list.</param>
		private void CameraStateChanged(List<Camera> cameraList)
		{
            // Remove unconnected camera.
            var unconnected = cameraList.Where(v => v.State == CameraState.Unconnectable &&
                !IsCaptureUnsupportedDevice(v)).ToList();

            // Unconnected video.
            ImageAreas.Where(a => unconnected.Any(u => u.Id == a.DeviceId))
					.ToList()
					.ForEach(a => { a.CameraImage = null; a.VideoStatus = VideoStatus.Unconnected; });
		}

		/// <summary>
		/// Try to apply change.
		/// </summary>
		/// <param name="cameraList">Changed camera list.</param>
		/// <param name="imageList">Changed video list.</param>
		private void ApplyChange(List<Camera> cameraList, List<Video> imageList)
		{
			// Returns without rebinding or resizing when the camera list is null.
			if(cameraList == null || ImageAreas == null)
			{
				return;
			}
            foreach (var item in ImageAreas)
            {
                // Order 0 maps to overhead camera id 1 and order 1 to id 2; if no camera has that
                // id, camera stays null and the status conversion returns Unset.
                var overheadCameraId = item.Order + OffsetFromOrderToId;
                // A fresh, empty Role is passed for every tile; no role lookup is done here.
                var selectedRole = new Role();

                // Get camera is the same element as the index value.
                var devices = cameraList.Where(w => w.Id == overheadCameraId);
                var camera = devices.FirstOrDefault();

                MonitoredCamera? oldMonitoredCamera = null;
                MonitoredCamera? monitoredCamera = null;

                var videoStatus = ConvertCameraStateToVideoStatus(camera, imageList);

                var targetMacAddress = camera?.MacAddressFromDevice;
                // Looks for a tile already showing the same MAC address; when camera is null the
                // key is null, so this returns the first tile whose MacAddress is null.
                oldMonitoredCamera = _imageAreas.FirstOrDefault(a => a.MacAddress == targetMacAddress);
                monitoredCamera = item;
                // The label is the localized overhead camera text followed by the id, for example
                // that text plus "2" for the second tile.
                var alt = Resources.overheadCamera + overheadCameraId.ToString();

                item.UpdateMonitoredCamera(camera,
                    oldMonitoredCamera,
                    monitoredCamera,
                    item.Order,
                    videoStatus,
                    alt,
                    selectedRole,
                    overheadCameraId,
                    true);
            }

            // Re-applies the last measured size to the rebound tiles; before the view has reported
            // a size this returns at once.
            UpdateImageAreaSize();
        }

        /// <summary>
        /// Function to convert a camera object to video status object.
        /// </summary>
        /// <param name="camera">Camera Object.</param>
        /// <param name="imageList">Video list.</param>
        /// <returns>Video status object.</returns>
        private VideoStatus ConvertCameraStateToVideoStatus(Camera? camera, List<Video> imageList)
        {
            // Return the status if device is not set.
            if (camera == null)
            {
                return VideoStatus.Unset;
            }
            // Return the status when the capture is not supported.
            if (IsCaptureUnsupportedDevice(camera))
            {
                return VideoStatus.CaptureUnsupported;
            }

            // Holds the lock object VideoReducer exposes while reading imageList, so the lookup is
            // serialized with other code taking that same lock.
            lock (VideoReducer.ImageListLockObject)
            {
                // The video is matched by MAC address; with no match videoState is null, giving
                // Unset for a Connectable camera and Unconnected for an Unconnectable one.
                // Example: a Connectable camera whose video is Standby shows Standby, one whose
                // video is SwitchIdle shows Connecting.
                var videoState = imageList
                    .FirstOrDefault(i => i.MacAddress == camera.MacAddressFromDevice)
                    ?.State;

                // Return the status corresponding to the video status.
                return camera.State switch
                {
                    // The device is not yet investigated, or connecting.
                    CameraState.Initial
                        or CameraState.Connecting
                        => VideoStatus.Connecting,

                    // The device can be connected but not connected yet.
                    CameraState.Connectable
                        => videoState is FetchState.Restored or
                            FetchState.SwitchIdle or
                            FetchState.SwitchStandby or
                            FetchState.Connecting
                                ? VideoStatus.Connecting
                                : videoState is FetchState.Standby
                                    ? VideoStatus.Standby
                                    : VideoStatus.Unset,

                    // The device is standby.
                    CameraState.Standby
                        => VideoStatus.Standby,

                    // The device is unconnectable.
                    CameraState.Unconnectable
                        => videoState is FetchState.Connecting
                            ? VideoStatus.Connecting
                            : VideoStatus.Unconnected,

                    // Device is in switch standby.
                    CameraState.SwitchStandby
                        => VideoStatus.SwitchStandby,

                    // Device is in switch idle.
                    CameraState.SwitchIdle
                        => VideoStatus.SwitchStandby,

                    // Other than the above.
                    _ => VideoStatus.Unconnected
                };
            }
        }

		/// <summary>
		/// Function of determining whether video capture is unsupported.
		/// </summary>
		/// <param name="camera">Camera Object.</param>
		/// <returns>If video capture is unsupported, return true. Otherwise, return false.</returns>
		private bool IsCaptureUnsupportedDevice(Camera? camera)
		{
			if (camera?.DeviceType == null)
			{
				return false;
			}

			// Only SYSTEM_CAMERA devices count as capture-unsupported; a null camera or missing
			// DeviceType yields false, so the Apply filters keep videos with no matching camera.
			return camera.DeviceType.Type == ConnectionDeviceType.SYSTEM_CAMERA;
        }

        /// <summary>
        /// Function for deleting the CameraImageArea placed inside the ListViewItem.
        /// </summary>
        private void ClearImageAreas()
		{
            // Not displayed.
            // When using the DataTemplate, items need to be regenerated.

            // Overhead.
            foreach (var monitoredCamera in ImageAreas)
			{
                // Resets each tile's camera, label and status but keeps its order and derived id,
                // so a later ApplyChange can rebind it to the same overhead camera.
                monitoredCamera.UpdateMonitoredCamera(null,
                    null,
                    null,
                    monitoredCamera.Order,
                    VideoStatus.Unconnected,
                    string.Empty,
                    null,
                    monitoredCamera.Order + OffsetFromOrderToId,
                    false);
            }
        }

		/// <summary>
		/// Try to apply the updated image.
		/// </summary>
		/// <param name="videos">List of images corresponding to each monitoring video.</param>
		private void ApplyUpdatedImage(List<Video> videos)
		{
			lock (VideoReducer.ImageListLockObject)
			{
				// Only Fetched entries are applied and matched to tiles by MAC address; other
				// fetch states leave the tiles untouched in this path.
				videos
					// Filter the list to capture images are fetched.
					.Where(v => v.State == FetchState.Fetched)
					.ToList()
					// Replace all fetched images.
					.ForEach(v =>
					{
						if (v != null)
						{
							ImageAreas
								// Filter the list to the corresponding image area.
								.Where(a => a.MacAddress == v.MacAddress)
								.ToList()
								// Application of images to the image area.
								.ForEach(t =>
								{
                                    // Status, then image, then Draw: Draw is invoked only once the
                                    // tile already holds the new frame and Video status.
                                    t.VideoStatus = VideoStatus.Video;
                                    t.CameraImage = v.Image;
                                    t.Draw();
                                });
                        }
					});
			}
		}

		/// <summary>
		/// Apply unconnected images.
		/// </summary>
		/// <param name="videos">List of images corresponding to each monitoring video.</param>
		/// <param name="cameras">Camera list.</param>
		private void ApplyUnconnectedImage(List<Video> videos, List<Camera> cameras)
		{
			// Unconnected videos become an Unconnected placeholder with no image, except those
			// whose camera, found by MAC address, is a SYSTEM_CAMERA device, which
			// ApplyCaptureCaptureUnsupportedImage handles.
			lock (VideoReducer.ImageListLockObject)
			{
				// Remove unconnected cameras to show MP4.
				var unconnected = videos.Where(v => v.State == FetchState.Unconnected &&
				!IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();

				// Set unconnected image state.
				ImageAreas.Where(a => unconnected.Any(u => u.MacAddress == a.MacAddress))
					.ToList()
					.ForEach(a => 
					{ 
						a.CameraImage = null; 
						a.VideoStatus = VideoStatus.Unconnected; 
					});
			}
		}

		/// <summary>
		/// Apply standby images.
		/// </summary>
		/// <param name="videos">List of images corresponding to each monitoring video.</param>
		/// <param name="cameras">Camera list.</param>
		private void ApplyStandbyImage(List<Video> videos, List<Camera> cameras)
		{
			// Same filtering as ApplyUnconnectedImage, applied to videos in Standby.
			lock (VideoReducer.ImageListLockObject)
			{
				// Remove standby cameras to show MP4.
				var standby = videos.Where(v => v.State == FetchState.Standby &&
				!IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();

				// Set standby image state.
				ImageAreas.Where(a => standby.Any(u => u.MacAddress == a.MacAddress))
					.ToList()
					.ForEach(a => 
					{ 
						a.CameraImage = null; 
						a.VideoStatus = VideoStatus.Standby; 
					});
			}
		}

		/// <summary>
		/// Apply switching images.
		/// </summary>
		/// <param name="videos">List of images corresponding to each monitoring video.</param>
		/// <param name="cameras">Camera list.</param>
		private void ApplySwitchingImage(List<Video> videos, List<Camera> cameras)
		{
			// Both SwitchStandby and SwitchIdle fetch states show the single SwitchStandby
			// placeholder, just as ConvertCameraStateToVideoStatus maps both camera switch states
			// to it.
			lock (VideoReducer.ImageListLockObject)
			{
				// Remove switching cameras to show MP4.
				var switchIdle = videos.Where(v => ( v.State == FetchState.SwitchStandby || 
                v.State == FetchState.SwitchIdle) &&
				!IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();

				// Set switching image state.
				ImageAreas.Where(a => switchIdle.Any(u => u.MacAddress == a.MacAddress))
					.ToList()
					.ForEach(a => 
					{ 
						a.CameraImage = null; 
						a.VideoStatus = VideoStatus.SwitchStandby; 
					});
			}
		}

        /// <summary>
        /// Apply unsupported images.
        /// </summary>
        /// <param name="cameras">Camera list.</param>
        private void ApplyCaptureCaptureUnsupportedImage(List<Camera> cameras)
        {
            // Collect the image areas whose camera does not support capture.
            var unsupportedDevices = ImageAreas.Where(a => IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.Id == a.DeviceId))).ToList();

            // Set unsupported image state.
            unsupportedDevices.ToList().ForEach(a =>
            {
                // Tiles are matched by DeviceId against camera ids rather than by MAC, and no
                // video entry is needed, so a tile becomes CaptureUnsupported purely from its
                // camera's device type.
                a.CameraImage = null;
                a.VideoStatus = VideoStatus.CaptureUnsupported;
            });
        }

        /// <summary>
        /// Function of applying the image area size.
        /// </summary>
        /// <param name="width">Image width.</param>
        private void SetImageAreaSize(double width)
		{
			// Clamps negative widths, such as those from a very narrow list, to 0, so tiles get 0
			// x 0 rather than negative sizes.
			width = Math.Max(0.0, width);

            // height = width * (9 / 16)
            var height = width * AspectH / AspectW;

            foreach (var item in ImageAreas)
			{
				// All tiles share one size. Example: width 486 gives height 486 * 9 / 16 =
				// 273.375.
				item.ImageAreaWidth = width;
				item.ImageAreaHeight = height;
			}
		}

		/// <summary>
		/// Apply connecting images.
		/// </summary>
		/// <param name="videos">List of images corresponding to each monitoring video.</param>
		/// <param name="cameras">Camera list.</param>
		private void ApplyConnectingImage(List<Video> videos, List<Camera> cameras)
		{
			// Same filtering as the other Apply steps, for videos in the Connecting fetch state;
			// it runs after the standby step and before the switching step.
			lock (VideoReducer.ImageListLockObject)
			{
				// Collect connecting cameras.
				var connecting = videos.Where(v => v.State == FetchState.Connecting &&
				!IsCaptureUnsupportedDevice(cameras.FirstOrDefault(c => c.MacAddressFromDevice == v.MacAddress))).ToList();

				// Set connecting image state.
				ImageAreas.Where(a => connecting.Any(u => u.MacAddress == a.MacAddress))
					.ToList()
					.ForEach(a =>
					{
						a.CameraImage = null;
						a.VideoStatus = VideoStatus.Connecting;
					});
			}
		}
	}
}
