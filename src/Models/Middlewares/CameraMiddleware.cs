/*
 * Routes camera-related Redux actions either to connection work (connect, reconnect or drop
 * cameras) or to control commands sent to the selected camera. ManageConnect handles settings
 * saves, setting loads, power-on, reconnect and connection-completed actions. It compares the
 * camera lists in the store with the incoming lists to decide which cameras to remove, connect
 * fresh, or reconnect. ExecuteCommand turns slider, button, image-click and marker actions into
 * protocol queries for the selected camera. Camera protocol objects live in the injected factory
 * and are looked up by MAC address, so the MAC is the key shared by every path. Network work runs
 * on background tasks, and each resulting action is posted back through the SynchronizationContext
 * captured at construction.
 */
using NLog;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using static RoleSettingApp.Models.States.Standby;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System.Web;
using System.Windows;


namespace RoleSettingApp.Models.Middlewares
{
    /// <summary>
    /// The instance holds only the protocol factory and the captured context. All camera
    /// bookkeeping lives in the store and in the factory, so both middleware functions can share
    /// one instance.
    /// </summary>
    public class CameraMiddleware
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Upper bound on cameras handled at once by TryConnect, TryReConnect and ExecutePowerOn.
        /// </summary>
        const int MaxDegreeOfParallelism = 200;
        /// <summary>
        /// Power-on polling checks the store once a second, so this limit of 60 000 ms allows
        /// roughly 60 checks per camera before it reports CompletedFailure.
        /// </summary>
        const int PowerOnWaitingTimeOut = 60 * 1000;   // FetchState = Fetching となるまでの待ち時間
        /// <summary>
        /// Fallback speed strings used when the selected camera has no PtzInfo or its maximum speed
        /// does not parse as a decimal. DefaultZoomSpeed plays the same role for zoom.
        /// </summary>
        const string DefaultPTSpeed = "9000";
        const string DefaultZoomSpeed = "114";

        private readonly ICameraProtocolFactory _cameraProtocolFactory;
        /// <summary>
        /// Must be non-null, so the middleware has to be built on a thread that has a
        /// SynchronizationContext, such as the WPF UI thread. Every result produced on a background
        /// task is dispatched through Post on this context, which keeps reducers on that thread.
        /// </summary>
        private readonly SynchronizationContext _context;

        public CameraMiddleware(ICameraProtocolFactory cameraProtocolFactory)
        {
            this._cameraProtocolFactory = cameraProtocolFactory;
            this._context = SynchronizationContext.Current;
        }

        public Func<Dispatcher, Dispatcher> ManageConnect(IStore<State> store)
            => next => action =>
            {
                // Each case does its side work and decides whether next is called. The power-on,
                // reconnect and connection-completed handlers return the action without calling
                // next, so those actions stop here when they arrive through the store. Actions
                // this class itself dispatches go straight to next, so they skip this switch and
                // cannot loop back into it.
                switch (action)
                {
                    case OverheadCameraSettingSaveButtonClickedAction ocssbc:
                        return OverheadCameraSettingSaveButtonClickedActionProc(store, next, ocssbc);

                    case DeviceCameraSettingSaveButtonClickedAction dcssbc:
                        return DeviceCameraSettingSaveButtonClickedActionProc(store, next, dcssbc);

                    case SettingInformationFetchedAction sif:
                        return SettingInformationFetchedActionProc(store, next, sif);

                    case ExecutePowerOnClickedAction epoc:
                        return ExecutePowerOnClickedActionProc(store, next, epoc);

                    case ReConnectButtonClickedAction rc:
                        // The overhead list is searched when either the calibration screen is in
                        // overhead mode or the action says so. A null list or an unknown Id gives
                        // a null camera, which ExecuteReconnect tolerates.
                        return ReConnectButtonClickedActionProc(next, rc, store.GetState().CalibrationSettingState.IsOverheadCamera || rc.IsOverheadCamera ? store.GetState().DeviceState.OverheadCameras?.FirstOrDefault(c => c.Id == rc.Id) : store.GetState().DeviceState.Cameras?.FirstOrDefault(c => c.Id == rc.Id));

                    case DeviceSettingLoadFinishedAction dsl:
                        return DeviceSettingLoadFinishedActionProc(store, next, dsl);

                    case CameraConnectionCompletedAction ccc:
                        // SingleOrDefault throws InvalidOperationException if two regular cameras
                        // share the Id, so Ids must be unique in that list.
                        return CameraConnectionCompletedActionProc(next, ccc, store.GetState().DeviceState.Cameras.SingleOrDefault(c => c.Id == ccc.Id));

                    default:
                        return next(action);
                }
            };



        public Func<Dispatcher, Dispatcher> ExecuteCommand(IStore<State> store)
            => next => action =>
            {
                // Every handled case returns without calling next, so control actions never reach
                // reducers; only actions not matched here pass on.
                switch (action)
                {
                    case CameraImageClickedAction cc:
                        return CameraImageClickedActionProc(store, cc);

                    case PanSliderValueChangedAction ps:
                        return PanSliderValueChangedActionProc(store, ps);

                    case TiltSliderValueChangedAction ts:
                        return TiltSliderValueChangedActionProc(store, ts);

                    case ZoomSliderValueChangedAction zs:
                        return ZoomSliderValueChangedActionProc(store, zs);

                    case PanButtonUpDownAction pb:
                        return PanButtonUpDownActionProc(store, pb);

                    case TiltButtonUpDownAction tb:
                        return TiltButtonUpDownActionProc(store, tb);

                    case ZoomButtonUpDownAction zb:
                        return ZoomButtonUpDownActionProc(store, zb);

                    case ReferMarkerPointAction rm:
                        return ReferMarkerPointActionProc(store, rm);

                    default:
                        return next(action);
                }
            };



        #region Activity

        /// <summary>
        /// ウェブAPIのgetInformationParamsで必要な情報設定情報を取得します.<br/>
        /// 一連の過程(OpenSession, Get, CloseSession)はCameraクラスで行います.
        /// </summary>
        private static async Task<InfoConnectionResult> GetInfoParamsWithSessionAsync(CameraProtocol camera, bool neetOpenSession = true, bool needCloseSession = true)
        {
            // Both keys are fetched in one request so MAC and standby state come from the same
            // session.
            var acquisitionParameters = new List<string>
            {
                "s.hardware.address",
                "f.standby"
            };
            // Callers can skip opening or closing the session. CameraConnectionCompletedActionProc
            // reaches here with needOpenSession false, while every other caller opens and closes
            // its own session.
            var rResult = await camera.GetInformationParamsWithSession(acquisitionParameters, null, neetOpenSession, needCloseSession);
            // An OK reply with no raw values counts as not acquired. This is checked before
            // IsEnabled is read.
            if (rResult.StatusCode == HttpStatusCode.OK && rResult.RawValues == null) return new InfoConnectionResult { Acquired = false, MacAddress = string.Empty };

            if (rResult.StatusCode == HttpStatusCode.OK && rResult.IsEnabled)
            {   // 取得成功
                Status standbyStatus = Status.Unconnected;
                bool ackWithGetMacAddress = WvHttp.TryExtractMacAddress(rResult.RawValues, out string macAddress);
                // The &= makes Acquired true only when both the MAC and the standby value were
                // extracted, and the standby string is converted only in that case. For example,
                // if the MAC is found but the standby value is missing, the result has Acquired
                // false and StandbyStatus Unconnected, and MacAddress holds whatever
                // TryExtractMacAddress wrote.
                if (ackWithGetMacAddress &= WvHttp.TryExtractStandby(rResult.RawValues, out string standby)) { standbyStatus = WvHttp.ConvertStringToStandbyStatus(standby); }
                return new InfoConnectionResult { Acquired = ackWithGetMacAddress, MacAddress = macAddress, StandbyStatus = standbyStatus };
            }

            // 取得失敗
            return new InfoConnectionResult { Acquired = false, MacAddress = string.Empty };
        }

        /// <summary>
        /// The hwid request is always sent first. When infoAcquired is null the info request is
        /// sent again, and otherwise the passed value is used; every caller here passes true. Only
        /// a 401 reply to the hwid request fails verification, so any other failed status still
        /// counts as verified when info was acquired.
        /// </summary>
        private static async Task<bool> VerifyAdminAccessAsync(CameraProtocol camera, bool? infoAcquired = null)
        {
            var vResult = await GetHardwareIDAsync(camera);
            var verifyResult = infoAcquired == null
                ? (await GetInfoParamsWithSessionAsync(camera)).Acquired
                : (bool)infoAcquired;

            return verifyResult && !vResult.Unauthorized;
        }

        /// <summary>
        /// There are three outcomes: OK with at least one config entry gives Acquired with the hwid
        /// value, 401 gives Unauthorized, and anything else, including OK with null or empty
        /// ConfigParams, gives a plain failure.
        /// </summary>
        private static async Task<AuthenticationResult> GetHardwareIDAsync(CameraProtocol camera)
        {
            var acquisitionParameters = new List<string>
            {
                "hwid"
            };
            var rResult = await camera.GetConfigurationParams(acquisitionParameters, null);

            if (rResult.StatusCode == HttpStatusCode.OK)
            {
                // 取得成功
                if (rResult.ConfigParams?.Count > 0)
                {
                    string hardwareId = rResult.ConfigParams["hwid"];
                    return new AuthenticationResult { Acquired = true, HardwareID = hardwareId };
                }
            }

            if (rResult.StatusCode == HttpStatusCode.Unauthorized)
            {
                // 取得失敗, Unauthorized
                return new AuthenticationResult { Acquired = false, HardwareID = string.Empty, Unauthorized = true };
            }

            // 取得失敗
            return new AuthenticationResult { Acquired = false, HardwareID = string.Empty, Unauthorized = false };
        }

        /// <summary>
        /// The list is chosen by the calibration screen's overhead flag and matched on
        /// SelectedCameraNo. The result is null when nothing matches.
        /// </summary>
        private static Models.States.Camera GetSelectedCamera(State s)
        {
            if (s.CalibrationSettingState.IsOverheadCamera)
            {
                return s.DeviceState.OverheadCameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
            }
            else
            {
                return s.DeviceState.Cameras.FirstOrDefault(c => c.Id == s.ApplicationState.SelectedCameraNo);
            }
        }

        /// <summary>
        /// Same selection as GetSelectedCamera, but PtzInfo entries are matched on CameraId.
        /// </summary>
        private static Models.States.PtzInfo GetSelectedPtzInfo(State s)
        {
            if (s.CalibrationSettingState.IsOverheadCamera)
            {
                return s.DeviceState.OverheadPtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo);
            }
            else
            {
                return s.DeviceState.PtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo);
            }
        }

        #endregion

        #region Proc

        /// <summary>
        /// Posts a CameraConnectionCompletedAction carrying the protocol's MAC to the captured
        /// context. The action goes through next, so reducers see it but this middleware's
        /// CameraConnectionCompleted handler does not.
        /// </summary>
        private void StartPolling(int id, CameraProtocol camera, bool isOverheadCam, Status status, Dispatcher next)
        {
            this._context.Post(_ =>
            {
                next(new CameraConnectionCompletedAction() { Id = id, MacAddress = camera.MacAddress, IsOverheadCamea = isOverheadCam, StandbyStatus = status });
            }, null);
        }

        /// <summary>
        /// The keep list is the current overhead cameras plus the saved regular cameras, so a
        /// regular camera is dropped only if its IPv4 address is used by neither.
        /// ExecuteConnectSequence dispatches its remove and initialize actions synchronously, so
        /// reducers see them before the save action passed on below.
        /// </summary>
        private IAction DeviceCameraSettingSaveButtonClickedActionProc(IStore<State> store, Dispatcher next, DeviceCameraSettingSaveButtonClickedAction dcssbc)
        {
            // Undo 判定を差分判定にではなく, UI 上の更新値から生成するため, saveButton 周りの UI スレッドだけで DeepCopy
            var updateList = store.GetState().DeviceState.OverheadCameras.Select(camera => camera.DeepCopy()).Concat(dcssbc.Value.Select(camera => camera.DeepCopy())).ToList();
            ExecuteConnectSequence(store.GetState().DeviceState.Cameras, dcssbc.Value, updateList, false, next);

            return next(dcssbc);    // Action 記録用
        }

        /// <summary>
        /// Mirror of the regular-camera save: the keep list is the current regular cameras plus the
        /// saved overhead cameras.
        /// </summary>
        private IAction OverheadCameraSettingSaveButtonClickedActionProc(IStore<State> store, Dispatcher next, OverheadCameraSettingSaveButtonClickedAction ocssbc)
        {
            // Undo 判定を差分判定にではなく, UI 上の更新値から生成するため, saveButton 周りの UI スレッドだけで DeepCopy
            var updateList = store.GetState().DeviceState.Cameras.Select(camera => camera.DeepCopy()).Concat(ocssbc.Value.Select(camera => camera.DeepCopy())).ToList();
            ExecuteConnectSequence(store.GetState().DeviceState.OverheadCameras, ocssbc.Value, updateList, true, next);

            return next(ocssbc);    // Action 記録用
        }

        /// <summary>
        /// Each list is processed only when the action carries it, so a fetch that has only one
        /// kind of camera leaves the other kind untouched.
        /// </summary>
        private IAction SettingInformationFetchedActionProc(IStore<State> store, Dispatcher next, SettingInformationFetchedAction sif)
        {
            if (sif?.Cameras is not null)
            {
                // Undo 判定を差分判定にではなく, UI 上の更新値から生成するため, saveButton 周りの UI スレッドだけで DeepCopy
                var cameras = store.GetState().DeviceState.OverheadCameras.Select(camera => camera.DeepCopy()).Concat(sif.Cameras.Select(c => c.DeepCopy())).ToList();
                ExecuteConnectSequence(store.GetState().DeviceState.Cameras, sif.Cameras, cameras, false, next);
            }

            if (sif?.OverheadCameras is not null)
            {
                // Undo 判定を差分判定にではなく, UI 上の更新値から生成するため, saveButton 周りの UI スレッドだけで DeepCopy
                var overheadCameras = store.GetState().DeviceState.Cameras.Select(camera => camera.DeepCopy()).Concat(sif.OverheadCameras.Select(c => c.DeepCopy())).ToList();
                ExecuteConnectSequence(store.GetState().DeviceState.OverheadCameras, sif.OverheadCameras, overheadCameras, true, next);
            }

            return next(sif);
        }

        /// <summary>
        /// Power-on starts and the action is returned without next. Progress reaches the store only
        /// through the UpdateRunningStateAction posts made by ExecutePowerOn.
        /// </summary>
        private ExecutePowerOnClickedAction ExecutePowerOnClickedActionProc(IStore<State> store, Dispatcher next, ExecutePowerOnClickedAction epoc)
        {
            this.ExecutePowerOn(store, next, epoc.MacAddresses);
            return epoc;
        }

        /// <summary>
        /// The reconnect is started and not awaited, so the action returns at once while
        /// Executing/Completed states are posted later.
        /// </summary>
        private ReConnectButtonClickedAction ReConnectButtonClickedActionProc(Dispatcher next, ReConnectButtonClickedAction rc, Models.States.Camera camera)
        {
            this.ExecuteReconnect(next, rc.Id, rc.MacAddress, camera, rc.IsOverheadCamera);
            return rc;
        }

        /// <summary>
        /// The session is reused rather than reopened (needOpenSession false). Success posts a new
        /// CameraConnectionCompletedAction through next, which does not come back to this handler.
        /// </summary>
        private CameraConnectionCompletedAction CameraConnectionCompletedActionProc(Dispatcher next, CameraConnectionCompletedAction ccc, Models.States.Camera camera)
        {
            this.ExecuteReconnect(next, ccc.Id, ccc.MacAddress, camera, ccc.IsOverheadCamea, false);
            return ccc;
        }

        /// <summary>
        /// The snapshots are taken before next(dsl), so removals and comparisons below are made
        /// against the camera lists as they were before the load.
        /// </summary>
        private DeviceSettingLoadFinishedAction DeviceSettingLoadFinishedActionProc(IStore<State> store, Dispatcher next, DeviceSettingLoadFinishedAction dsl)
        {
            var currentDList = store.GetState().DeviceState.Cameras.Select(camera => camera.DeepCopy()).ToList();
            var currentOverheadList = store.GetState().DeviceState.OverheadCameras.Select(camera => camera.DeepCopy()).ToList();
            var overheadList = currentOverheadList.Concat(dsl.CameraList.Select(c => c.DeepCopy())).ToList();
            var dList = currentDList.Concat(dsl.OverheadCameraList.Select(c => c.DeepCopy())).ToList();
            next(dsl);	// resistMacAddress 用, updateProc より下の処理で実行する必要有り
            // Each keep list pairs the other kind's pre-load cameras with the loaded cameras of
            // this kind, so a loaded camera sharing an address with the other kind is not removed.
            this.ExecuteConnectSequence(currentDList, dsl.CameraList, overheadList, false, next);
            this.ExecuteConnectSequence(currentOverheadList, dsl.OverheadCameraList, dList, true, next);
            return dsl;
        }

        /// <summary>
        /// A click is acted on only for a MAC belonging to a camera in the store. A MAC without a
        /// protocol in the factory is ignored.
        /// </summary>
        private CameraImageClickedAction CameraImageClickedActionProc(IStore<State> store, CameraImageClickedAction cc)
        {
            if (ExtractControlledMacAddresses(store).Contains(cc.MacAddress))
            {
                var protocol = this._cameraProtocolFactory.GetCameraProtocol(cc.MacAddress);
                if (protocol != null) this.ExecuteClickCentering(protocol, cc.Position, cc.ImageSize, cc.ImageAreaSize, cc.PanBase, cc.TiltBase, cc.ZoomBase);
            }
            return cc;
        }

        /// <summary>
        /// The slider, button and marker handlers share one shape. They resolve protocols for every
        /// camera MAC in the store, then pick the one whose MacAddress equals the selected camera's
        /// MacAddressFromDevice. A null Ticks value or no selected camera sends nothing.
        /// </summary>
        private PanSliderValueChangedAction PanSliderValueChangedActionProc(IStore<State> store, PanSliderValueChangedAction ps)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());

            if (ps.Ticks != null && selectedCamera != null)
            {
                // Entries can be null when the factory has no protocol for a MAC, hence the
                // null-conditional access.
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return ps;
                }

                // The axis string picks which of pan, tilt or zoom the shared PTZ query sets to
                // the tick value.
                this.ExecuteCommand(protocol, protocol.CreateControlPTZQuery((int)ps.Ticks.Value, "pan"));
            }

            return ps;
        }

        private TiltSliderValueChangedAction TiltSliderValueChangedActionProc(IStore<State> store, TiltSliderValueChangedAction ts)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());

            if (ts.Ticks != null && selectedCamera != null)
            {
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return ts;
                }

                this.ExecuteCommand(protocol, protocol.CreateControlPTZQuery((int)ts.Ticks.Value, "tilt"));
            }

            return ts;
        }

        private ZoomSliderValueChangedAction ZoomSliderValueChangedActionProc(IStore<State> store, ZoomSliderValueChangedAction zs)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());

            if (zs.Ticks != null && selectedCamera != null)
            {
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return zs;
                }

                this.ExecuteCommand(protocol, protocol.CreateControlPTZQuery((int)zs.Ticks.Value, "zoom"));
            }

            return zs;
        }

        /// <summary>
        /// The speed is 90% of the selected camera's maximum pan speed, rounded down. For example,
        /// "1000" gives 900 and "15" gives 13. A missing PtzInfo or an unparsable value falls back
        /// to DefaultPTSpeed, and parsing uses the current culture.
        /// </summary>
        private PanButtonUpDownAction PanButtonUpDownActionProc(IStore<State> store, PanButtonUpDownAction pb)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());
            var selectedPtzInfo = GetSelectedPtzInfo(store.GetState());

            if (selectedCamera != null)
            {
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return pb;
                }

                var speed = DefaultPTSpeed;
                if (selectedPtzInfo != null && decimal.TryParse(selectedPtzInfo.MaximumPanSpeed, out decimal decValue))
                {
                    speed = Math.Floor(decValue * (decimal)0.9).ToString();
                }

                this.ExecuteCommand(protocol, protocol.CreateControlPanQuery(pb.Parameter, speed));
                // On Stop the stop query is sent at once with the computed speed, and a second
                // stop with speed "0" follows 100 ms later without being awaited.
                if (pb.Parameter == PanParameter.Stop) SendStopCommandAfterAFewMillisecondsAsync(protocol, pb);
            }

            return pb;
        }

        /// <summary>
        /// Same flow as the pan button, using MaximumTiltSpeed and DefaultPTSpeed.
        /// </summary>
        private TiltButtonUpDownAction TiltButtonUpDownActionProc(IStore<State> store, TiltButtonUpDownAction tb)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());
            var selectedPtzInfo = GetSelectedPtzInfo(store.GetState());

            if (selectedCamera != null)
            {
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return tb;
                }

                var speed = DefaultPTSpeed;
                if (selectedPtzInfo != null && decimal.TryParse(selectedPtzInfo.MaximumTiltSpeed, out decimal decValue))
                {
                    speed = Math.Floor(decValue * (decimal)0.9).ToString();
                }

                this.ExecuteCommand(protocol, protocol.CreateControlTiltQuery(tb.Parameter, speed));
                if (tb.Parameter == TiltParameter.Stop) SendStopCommandAfterAFewMillisecondsAsync(protocol, tb);
            }

            return tb;
        }

        /// <summary>
        /// Same flow as the pan button, using MaximumZoomSpeed and DefaultZoomSpeed.
        /// </summary>
        private ZoomButtonUpDownAction ZoomButtonUpDownActionProc(IStore<State> store, ZoomButtonUpDownAction zb)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());
            var selectedPtzInfo = GetSelectedPtzInfo(store.GetState());

            if (selectedCamera != null)
            {
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return zb;
                }

                var speed = DefaultZoomSpeed;
                if (selectedPtzInfo != null && decimal.TryParse(selectedPtzInfo.MaximumZoomSpeed, out decimal decValue))
                {
                    speed = Math.Floor(decValue * (decimal)0.9).ToString();
                }

                this.ExecuteCommand(protocol, protocol.CreateControlZoomQuery(zb.Parameter, speed));
                if (zb.Parameter == ZoomParameter.Stop) SendStopCommandAfterAFewMillisecondsAsync(protocol, zb);
            }

            return zb;
        }

        /// <summary>
        /// Reuses the Stop parameter from the triggering action with speed "0". Only the branch
        /// matching the action's type sends anything.
        /// </summary>
        private async Task SendStopCommandAfterAFewMillisecondsAsync(CameraProtocol protocol, IAction action)
        {
            await Task.Delay(100);

            if (action is PanButtonUpDownAction panAction) ExecuteCommand(protocol, protocol.CreateControlPanQuery(panAction.Parameter, "0"));
            if (action is TiltButtonUpDownAction tiltAction) ExecuteCommand(protocol, protocol.CreateControlTiltQuery(tiltAction.Parameter, "0"));
            if (action is ZoomButtonUpDownAction zoomAction) ExecuteCommand(protocol, protocol.CreateControlZoomQuery(zoomAction.Parameter, "0"));
        }

        /// <summary>
        /// Sends absolute pan and tilt values with the camera's maximum speeds passed unscaled.
        /// With no PtzInfo, both speeds are passed as null.
        /// </summary>
        private ReferMarkerPointAction ReferMarkerPointActionProc(IStore<State> store, ReferMarkerPointAction rm)
        {
            var protocols = this.MacAddressesToProtocol(ExtractControlledMacAddresses(store));
            var selectedCamera = GetSelectedCamera(store.GetState());
            var selectedPtzInfo = GetSelectedPtzInfo(store.GetState());

            if (selectedCamera != null)
            {
                var protocol = protocols.Where(c => c?.MacAddress == selectedCamera.MacAddressFromDevice).FirstOrDefault();
                if (protocol == null)
                {
                    Logger.Info("protocol is null");
                    return rm;
                }

                this.ExecuteCommand(protocol, protocol.CreateControlPTQuery(rm.PanValue, rm.TiltValue, selectedPtzInfo?.MaximumPanSpeed, selectedPtzInfo?.MaximumTiltSpeed));
            }
            return rm;
        }

        /// <summary>
        /// Camerasの登録処理
        /// </summary>
        private void ExecuteConnectSequence(List<Models.States.Camera> currentDeviceList, List<Models.States.Camera> updateDeviceList, List<Models.States.Camera> keepDeviceList, bool isOverheadCam, Dispatcher next)
        {
            // 接続済みデバイスから削除するデバイスを取得し、削除処理を実行する
            // The factory compares a MAC address in its own key form, as below for the kept cameras.
            var removeList =
                currentDeviceList
                .Where(c => c.MacAddressFromDevice != null && this._cameraProtocolFactory.ExistsCameraProtocol(c.MacAddressFromDevice))
                .Where(c => !keepDeviceList.Exists(d => d.CameraConnectionInformation?.Address?.V4 == c.CameraConnectionInformation?.Address?.V4))
                .Select(s => s.MacAddressFromDevice)
                .ToList();

            // Removal candidates are current cameras whose MAC has a live protocol and whose IPv4
            // address appears nowhere in the keep list. For example, a camera moved from address A
            // to address B has its old MAC removed unless another kept camera still uses A.
            if (removeList.Count > 0)
            {
                next(new ConnectedCameraRemovedAction() { MacAddressList = removeList });
            }

            // 上書きするデバイスのうち、接続先(host)が同じデバイスのcontroleeId、任意のデバイス、上書きデバイスを抽出
            var sameList = new List<(Models.States.Camera, Models.States.Camera)>();
            // 新規接続を行うデバイスを抽出
            var initList = new List<Models.States.Camera>();

            foreach (var updateDevice in updateDeviceList)
            {
                // An update without an IPv4 address is neither connected nor reconnected.
                if (updateDevice.CameraConnectionInformation?.Address?.V4 == null) continue;

                // 接続済みデバイスから、上書きするデバイスを抽出し, 接続先(host)が存在しているかを確認する
                var existsDevice = currentDeviceList
                .FirstOrDefault(c =>
                c.Id == updateDevice.Id &&
                c.CameraConnectionInformation?.Address?.V4 == updateDevice.CameraConnectionInformation.Address.V4);

                // A match needs both the same Id and the same IPv4 address. An Id whose address
                // changed goes to initList and is connected as a new camera.
                if (existsDevice != null)
                {
                    // 上書きするデバイスのうちmacAddressがある場合だけ上書き対象にする
                    if (this._cameraProtocolFactory.ExistsCameraProtocol(existsDevice.MacAddressFromDevice))
                    {
                        sameList.Add((existsDevice, updateDevice));
                    }
                }
                else
                {
                    initList.Add(updateDevice);
                }
            }

            // 初めから接続を行わねばならないデバイスが存在する場合には, 新規でcameraを作成し, listに登録する
            if (initList.Count > 0)
            {
                // The Ids are announced synchronously before any connection starts. TryConnect is
                // not awaited, so this method returns while connections are still running.
                next(new CameraListConnectInitializedAction() { Ids = initList.Select(c => c.Id).ToList(), IsOverheadCam = isOverheadCam });
                TryConnect(initList, isOverheadCam, next);
            }

            // 上書きデバイス処理実行、host,接続情報に変更がないか
            if (sameList.Count > 0)
            {
                // host,接続情報に変更のないもの以外, 変更のあるもの
                var reConnectList = new List<(string, Models.States.Camera)>();

                foreach ((Models.States.Camera existsDevice, Models.States.Camera updateDevice) in sameList)
                {
                    var target = this._cameraProtocolFactory.GetCameraProtocol(existsDevice.MacAddressFromDevice);

                    // All five connection fields must match to skip reconnecting. A null target
                    // makes Host null, and the update's address is known to be non-null here, so a
                    // missing protocol always lands in reConnectList.
                    if (target?.Host == updateDevice.CameraConnectionInformation?.Address?.V4 &&
                        target?.UserName == updateDevice.CameraConnectionInformation?.UserName &&
                        target?.PassWord == updateDevice.CameraConnectionInformation?.Password &&
                        target?.IsGuest == updateDevice.CameraConnectionInformation?.IsGuest &&
                        target?.PortNo == updateDevice.CameraConnectionInformation?.PortNo)
                    {
                        // deviceTypeはRoot直下にあるため, 差分検知用
                        if (existsDevice.DeviceType?.Type != updateDevice.DeviceType?.Type)
                        {
                            reConnectList.Add((existsDevice.MacAddressFromDevice, updateDevice));
                        }

                        continue;
                    }

                    // host,接続情報に変更がある場合, connectを削除し再登録のリストに加える
                    reConnectList.Add((existsDevice.MacAddressFromDevice, updateDevice));
                }

                // 接続情報に変更がネットワーク設定で存在する際には, 未接続に変更し, 再登録処理を行う
                if (reConnectList.Count > 0)
                {
                    // The indefinite state is dispatched synchronously before the reconnect tasks
                    // begin, so reducers mark these cameras first.
                    this.ToUnconnectable(next, reConnectList.Select(c => c.Item2.Id).ToList(), reConnectList.Select(c => c.Item1).ToList(), isOverheadCam);
                    this.TryReConnect(reConnectList, isOverheadCam, next);
                }
            }
        }

        /// <summary>
        /// Regular MACs come first, then overhead ones. The sequence can contain null, empty or
        /// repeated values.
        /// </summary>
        private IEnumerable<string> ExtractControlledMacAddresses(IStore<State> store)
            => store.GetState().DeviceState.Cameras.Select(c => c.MacAddressFromDevice)
            .Concat(store.GetState().DeviceState.OverheadCameras.Select(oc => oc.MacAddressFromDevice));

        /// <summary>
        /// Empty and null MACs are dropped, but the result can still hold null entries for MACs the
        /// factory does not know.
        /// </summary>
        private List<CameraProtocol> MacAddressesToProtocol(IEnumerable<string> macAddresses)
            => macAddresses.Where(h => !string.IsNullOrEmpty(h)).Select(h => this._cameraProtocolFactory.GetCameraProtocol(h)).ToList();

        private void ToUnconnectable(Dispatcher next, List<int> idList, List<string> macAddressList, bool isOverheadCamera)
        {
            next(new StateBecameIndefiniteAction() { IdList = idList, MacAddressList = macAddressList, IsOverheadCam = isOverheadCamera });
        }

        /// <summary>
        /// For each device, a first protocol is built with the configured MAC only to fetch info.
        /// Remote cameras must also pass admin verification. On success a second protocol is built
        /// with the MAC the camera reported and the last flag set, its capability is built and
        /// completion is posted; failure posts CameraConnectFailedFromCameraIdAction. A device
        /// without connection info produces no action at all, and a null port becomes 0.
        /// </summary>
        private async Task TryConnect(IEnumerable<Models.States.Camera> devices, bool isOverheadCamera, Dispatcher next)
        {
            await Parallel.ForEachAsync(devices, new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism },
                async (device, token) =>
                {
                    if (device.CameraConnectionInformation is not null)
                    {
                        var protocol = this._cameraProtocolFactory.CreateCameraProtocol(
                            device.CameraConnectionInformation.Address?.V4 ?? string.Empty,
                            device.CameraConnectionInformation.UserName ?? string.Empty,
                            device.CameraConnectionInformation.Password ?? string.Empty,
                            device.CameraConnectionInformation.IsGuest,
                            false,
                            (uint)(device.CameraConnectionInformation.PortNo ?? 0),
                            device.CameraConnectionInformation.MacAddress ?? string.Empty,
                            this._context,
                            false
                        );

                        var iResult = await GetInfoParamsWithSessionAsync(protocol);

                        // 管理者権限の確認（必要分気軽にhwidを取得する）, を実行するのは対象のデバイスがRemoteCameraの場合のみ
                        var isValidAccess = iResult.Acquired;
                        if (isValidAccess)
                        {
                            // Short-circuit: cameras that are not REMOTE_CAMERA pass on the info
                            // result alone and never send the hwid request.
                            isValidAccess = device.DeviceType?.Type != ConnectionDeviceType.REMOTE_CAMERA ||
                                await VerifyAdminAccessAsync(protocol, iResult.Acquired);
                        }

                        if (isValidAccess)
                        {
                            // CCU作成
                            var ccu = this._cameraProtocolFactory.CreateCameraProtocol(
                                device.CameraConnectionInformation.Address?.V4 ?? string.Empty,
                                device.CameraConnectionInformation.UserName ?? string.Empty,
                                device.CameraConnectionInformation.Password ?? string.Empty,
                                device.CameraConnectionInformation.IsGuest,
                                false,
                                (uint)(device.CameraConnectionInformation.PortNo ?? 0),
                                iResult.MacAddress,
                                this._context,
                                true
                            );

                            ccu.BuildCapability();
                            StartPolling(device.Id, ccu, isOverheadCamera, iResult.StandbyStatus, next);
                        }
                        else
                        {
                            this._context.Post(_ =>
                            {
                                next(new CameraConnectFailedFromCameraIdAction() { Id = device.Id, IsOverheadCam = isOverheadCamera });
                            }, null);
                        }
                    }
                });
        }

        /// <summary>
        /// Each entry pairs the old MAC with the updated camera, and the protocol is recreated
        /// under that old MAC with the new connection details. Entries with an empty MAC or no
        /// connection info are skipped. When access cannot be confirmed nothing is posted, so the
        /// camera keeps the indefinite state set by ToUnconnectable.
        /// </summary>
        private async Task TryReConnect(IEnumerable<(string, Models.States.Camera)> devices, bool isOverheadCam, Dispatcher next)
        {
            await Parallel.ForEachAsync(devices, new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism },
                async (deviceInfo, token) =>
                {
                    (string macAddress, Models.States.Camera device) = deviceInfo;
                    if (device.CameraConnectionInformation is not null && !string.IsNullOrEmpty(macAddress))
                    {
                        // IP/PW変更後の新しいCCUを作成
                        var ccu = this._cameraProtocolFactory.RecreateCameraProtocol(
                            device.CameraConnectionInformation.Address?.V4,
                            device.CameraConnectionInformation.UserName,
                            device.CameraConnectionInformation.Password,
                            device.CameraConnectionInformation.IsGuest,
                            false,
                            (uint)(device.CameraConnectionInformation.PortNo ?? 0),
                            macAddress,
                            this._context);

                        InfoConnectionResult iResult = await GetInfoParamsWithSessionAsync(ccu);

                        //InfoAcuired, verifyAdminAccess の両方を通ったかどうか
                        var confirmedAccess = iResult.Acquired;
                        if (confirmedAccess)
                        {
                            confirmedAccess =
                                device.DeviceType?.Type != ConnectionDeviceType.REMOTE_CAMERA ||
                                await VerifyAdminAccessAsync(ccu, iResult.Acquired);
                        }

                        if (confirmedAccess)
                        {
                            // Capability is built before completion is posted, so reducers
                            // handling CameraConnectionCompletedAction see a protocol that already
                            // has it.
                            ccu.BuildCapability();
                            StartPolling(device.Id, ccu, isOverheadCam, iResult.StandbyStatus, next);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// The centering query is built asynchronously from the click position, image sizes and the
        /// pan, tilt and zoom bases. Exceptions from building it are logged instead of propagated;
        /// sending goes through ExecuteCommand.
        /// </summary>
        private async void ExecuteClickCentering(CameraProtocol p, Point position, Size imageSize, Size imageAreaSize, string panBase, string tiltBase, string zoomBase)
        {
            try
            {
                CameraProtocol.Query query = await p.CreateClickCenteringQuery(position, imageSize, imageAreaSize, panBase, tiltBase, zoomBase);
                this.ExecuteCommand(p, query);
            }
            catch (Exception e)
            {
                Logger.Error(e, p.CreateClickCenteringQuery(position, imageSize, imageAreaSize, panBase, tiltBase, zoomBase).ToString());
            }
        }

        /// <summary>
        /// Host and query are logged before sending. Callers never await this, so commands are
        /// fire-and-forget.
        /// </summary>
        private async void ExecuteCommand(CameraProtocol p, CameraProtocol.Query query)
        {
            Logger.Info(p.Host + ", " + query.ToString());
            await p.ExecuteCommand(query);
        }

        /// <summary>
        /// An empty list returns at once. Each MAC is first marked Executing through a post. The
        /// loop body is an async lambda passed to Parallel.ForEach, so Parallel.ForEach returns
        /// once each body reaches its first await and the polling continues in the background.
        /// </summary>
        private void ExecutePowerOn(IStore<State> store, Dispatcher next, List<string> macAddresses)
        {
            if (macAddresses.Count < 1) return;

            foreach (string macAddress in macAddresses)
            {
                this._context.Post(_ =>
                {
                    next(new UpdateRunningStateAction() { MacAddress = macAddress, State = FunctionRunningState.Executing });
                }, null);
            }

            Parallel.ForEach(this.MacAddressesToProtocol(macAddresses).Where(p => p != null), new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism }, async (target) =>
            {
                // A failed power-on is only logged, and that camera's running state gets no
                // further update from this method.
                var result = await target.ExecutePowerOn();
                if (result.IsSuccess)
                {
                    var timer = DateTime.Now;
                    var expectedState = FetchState.Fetching;

                    while (true)
                    {
                        // Elapsed time is measured with DateTime.Now from just after the
                        // successful power-on reply.
                        if (DateTime.Now - timer > TimeSpan.FromMilliseconds(PowerOnWaitingTimeOut))
                        {
                            // タイマー処理(Fetching と FetchCompleted の間)
                            Logger.Info($"{result.MacAddress}, Power On TimeOut CompletedFailure.");
                            this._context.Post(_ =>
                            {
                                next(new UpdateRunningStateAction() { MacAddress = result.MacAddress, State = FunctionRunningState.CompletedFailure });
                            }, null);
                            break;
                        }

                        // The store is read from a background task. Power-on counts as complete as
                        // soon as any image entry for this MAC reports Fetching.
                        var isValidEvent = store.GetState().VideoState.ImageList.Where(d => d.MacAddress.Equals(result.MacAddress) && d.State == expectedState).Any();
                        if (isValidEvent)
                        {
                            // Fetching → FetchComplete
                            this._context.Post(_ =>
                            {
                                next(new UpdateRunningStateAction() { MacAddress = result.MacAddress, State = FunctionRunningState.Completed });
                            }, null);
                            break;
                        }

                        await Task.Delay(1000);
                    }
                }
                else
                {
                    Logger.Info($"{result.MacAddress}, Power Ont CompletedFailure.");
                }
            });
        }

        /// <summary>
        /// Executing is posted first and Completed is posted at the end, whether or not the
        /// connection succeeded. With a known protocol the camera is re-verified and completion is
        /// posted on success. With no protocol but a known camera, a full TryConnect is awaited.
        /// With neither, only the two running-state posts happen.
        /// </summary>
        private async Task ExecuteReconnect(Dispatcher next, int deviceId, string macAddress, Models.States.Camera camera, bool isOverheadCam, bool needOpenSession = true, bool needCloseSession = true)
        {
            this._context.Post(_ =>
            {
                next(new UpdateRunningStateByIdAction() { Id = deviceId, State = FunctionRunningState.Executing, IsOverheadCamea = isOverheadCam });
            }, null);

            var protocol = this._cameraProtocolFactory.GetCameraProtocol(macAddress);
            if (protocol != null)
            {
                InfoConnectionResult iResult = await GetInfoParamsWithSessionAsync(protocol, needOpenSession, needCloseSession);

                //InfoAcuired, verifyAdminAccess の両方を通ったかどうか
                var confirmedAccess = iResult.Acquired;
                // 管理者権限の確認（必要分気軽にhwidを取得する）, を実行するのは対象のデバイスがRemoteCameraの場合のみ
                if (confirmedAccess)
                {
                    // Short-circuit: a null camera or a camera that is not REMOTE_CAMERA skips the
                    // hwid request and passes on the info result alone.
                    confirmedAccess =
                        camera?.DeviceType?.Type != ConnectionDeviceType.REMOTE_CAMERA ||
                        await VerifyAdminAccessAsync(protocol, iResult.Acquired);
                }

                if (confirmedAccess)
                {
                    StartPolling(deviceId, protocol, isOverheadCam, iResult.StandbyStatus, next);
                }
            }
            else if (camera != null)
            {
                await this.TryConnect(new List<Models.States.Camera>() { camera }, isOverheadCam, next);
            }
            this._context.Post(_ =>
            {
                next(new UpdateRunningStateByIdAction() { Id = deviceId, State = FunctionRunningState.Completed, IsOverheadCamea = isOverheadCam });
            }, null);
        }

        /// <summary>
        /// Connects every given camera when the list is non-empty. It dispatches no
        /// CameraListConnectInitializedAction and does not await the connections.
        /// </summary>
        private void ExecuteStartSequence(Dispatcher next, List<Models.States.Camera> deviceList, bool isOverheadCam)
        {
            if (deviceList.Count > 0)
            {
                this.TryConnect(deviceList, isOverheadCam, next);
            }
        }

        #endregion
    }
}
