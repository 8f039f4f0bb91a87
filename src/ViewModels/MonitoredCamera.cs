/*
 * Shows one camera tile and keeps it in step with a Redux store: the constructor subscribes to
 * slices of the store state, and each subscription updates the tile's bindable properties (running
 * and tally state, auto-control flags, role settings, detection boxes). Button commands turn user
 * actions into dispatched actions, and they read their role values from the inherited settings. A
 * separate path watches the camera zoom value and the analysed horizontal field of view. When
 * their ratio asks for a new crop state and keeps asking for it for 600 ms, the tile switches its
 * viewbox between full frame and a centred 2x crop and dispatches the new crop state.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Reactive.Linq;
using NLog;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using State = RoleSettingApp.Models.States.State;
using Role = RoleSettingApp.Models.States.Role;

namespace RoleSettingApp.ViewModels;
/// <summary>
/// カメラ画像表示用ビューモデル。
/// </summary>
public class MonitoredCamera : MonitoringRoleSettings, IDisposable {
  /// <summary>
  /// Captured at construction so SetZoom2x can move viewbox changes from timer continuations onto
  /// the UI thread.
  /// </summary>
  private readonly System.Windows.Threading.Dispatcher _uiDispatcher;
  private IStore<State> _store;
  private double _imageAreaWidth;
  private double _imageAreaHeight;
  private DelegateCommand? _onPowerOnButtonClicked;
  private DelegateCommand? _onConnectButtonClicked;
  private DelegateCommand<bool?>? _onAutoControlModeChanged;
  private DelegateCommand? _onUpButtonClicked;
  private DelegateCommand? _onDownButtonClicked;
  private DelegateCommand? _onLeftButtonClicked;
  private DelegateCommand? _onRightButtonClicked;
  private DelegateCommand? _onTeleButtonClicked;
  private DelegateCommand? _onWideButtonClicked;
  /// <summary>
  /// Mco状態変更購読用IDisposableオブジェクト。
  /// </summary>
  private IDisposable _mcoStateUnsubscriber;
  /// <summary>
  /// Mcoカメラ購読用IDisposableオブジェクト。
  /// </summary>
  private IDisposable _mcoCameraUnsubscriber;
  /// <summary>
  /// 起動中のカメラ購読用IDisposableオブジェクト。
  /// </summary>
  private IDisposable _runningCameraStateUnsubscriber;
  /// <summary>
  /// 起動中の俯瞰カメラ購読用IDisposableオブジェクト。
  /// </summary>
  private IDisposable _runningOverheadCameraStateUnsubscriber;
  /// <summary>
  /// ロール購読用IDisposableオブジェクト。
  /// </summary>
  private IDisposable _roleUnsubscriber;
  /// <summary>
  /// 解析結果購読用IDisposableオブジェクト。
  /// </summary>
  private IDisposable _analysisStateUnsubscriber;
  /// <summary>
  /// PTZ 状態購読用（カメラ画角取得に使用）
  /// </summary>
  private IDisposable _ptzUnsubscriber;
  /// <summary>
  /// 解析画角購読用（解析画角取得に使用）
  /// </summary>
  private IDisposable _fovUnsubscriber;
  /// <summary>
  /// Together these form a hysteresis band on the analysed/camera FOV ratio. An uncropped tile
  /// turns the crop on only below 0.55, and a cropped tile turns it off only at 0.65 or above. A
  /// ratio that hovers between the two therefore never flips the state.
  /// </summary>
  private const double CropOnThreshold = 0.55;  // ON判定（暗）
  private const double CropOffThreshold = 0.65;  // OFF判定（ニュートラル/機械白黒含む）
  /// <summary>
  /// A changed crop candidate must last this long before it is applied; any reading that agrees
  /// with the current state cancels the wait.
  /// </summary>
  private static readonly TimeSpan RequiredStableDuration = TimeSpan.FromMilliseconds(600);
  private const double MinCameraFov = 1e-9;  // ゼロ除算ガード用
  // クロップ状態の管理
  private bool _isCropEnabled = false;
  /// <summary>
  /// Null means no change is waiting. Otherwise this holds the crop state that the running
  /// confirmation timer will try to apply.
  /// </summary>
  private bool? _pendingCropState = null;  // 変化を検知した新しい状態
  private CancellationTokenSource? _pendingCropCts = null;
  /// <summary>
  /// Increased on every restart, so that a confirmation task which wakes after a newer one has
  /// started sees a mismatch and exits.
  /// </summary>
  private long _pendingGeneration = 0;
  /// <summary>
  /// The latest valid readings, saved by UpdateCropJudgeCore, so that the delayed confirmation
  /// judges current values rather than the ones that started it.
  /// </summary>
  private double _lastCamFov;
  private double _lastAnaFov;
  private string? _macAddress = string.Empty;
  private int _order = 1;
  private bool _isAutoControlModeOn = true;
  private bool _canAutoControlModeChange = true;
  private VideoStatus _videoStatus = VideoStatus.Unset;
  private string? _cameraName = string.Empty;
  private ObservableCollection<DetectionViewModel> _detections = [];
  private Role _roleInfo = new();
  /// <summary>
  /// Normalised 0-1 source rectangle; (0,0,1,1) is the whole image, and the crop uses a 0.5 x 0.5
  /// region.
  /// </summary>
  private Rect _cameraViewbox = new(0, 0, 1, 1);
  /// <summary>
  /// Detection overlays are shown only on the overhead tile whose DeviceId equals this value; every
  /// other tile receives null and keeps no boxes.
  /// </summary>
  private int _overlayOverheadCameraId = 1;
  /// <summary>
  /// コンストラクタ。
  /// </summary>
  public MonitoredCamera(IStore<State> store, Camera? device, MonitoredCamera? current, MonitoredCamera? area, int order, VideoStatus videoStatus, string cameraName, Role? role, int virtualCameraId, bool isOverheadCamera) {
    // Falls back to the current thread's dispatcher when no WPF application exists.
    _uiDispatcher = System.Windows.Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;
    // Runs before _store is assigned. This works because the update only sets properties, and the
    // Order setter also raises the Row and Column notifications.
    UpdateMonitoredCamera(device, current, area, order, videoStatus, cameraName, role, virtualCameraId, isOverheadCamera);
    _store = store;
    IsOverheadCamera = isOverheadCamera;

    // 状態変更を購読
    _mcoStateUnsubscriber = store
      .DistinctUntilChanged(state => (state.McoState.Status, state.McoState.ActiveRoleSet.Id))
      .Subscribe(state => InitializeRoleSettings(_roleInfo, state.McoState.Status));
    // Auto-control flags depend both on the MCO camera list and on whether DeviceState lists this
    // device.
    _mcoCameraUnsubscriber = store
      .DistinctUntilChanged(state => (state.McoState.Status, state.McoState.Cameras, state.DeviceState.Cameras))
      .Subscribe(state => McoCameraStateChange(state.McoState.Cameras, state.McoState.Status, state.DeviceState.Cameras));
    // The key is the role resolved for this tile's virtual camera, so switching role sets or
    // relationships only triggers a refresh when the resolved role differs.
    _roleUnsubscriber = store
      .DistinctUntilChanged(state => CurrentRole(state, virtualCameraId))
      .Subscribe(state => {
        _roleInfo = CurrentRole(state, virtualCameraId);
        InitializeRoleSettings(_roleInfo, state.McoState.Status);
      });
    // Normal and overhead cameras sit in separate lists. Each subscription yields null for the
    // kind this tile is not, so it never reacts to the other list.
    _runningCameraStateUnsubscriber = _store
      .DistinctUntilChanged(state => IsOverheadCamera ? null : state.DeviceState.Cameras?.FirstOrDefault(d => d.Id == DeviceId))
      .Subscribe(state =>UpdateCameraState(IsOverheadCamera ? null : state.DeviceState.Cameras?.FirstOrDefault(d => d.Id == DeviceId)));
    _runningOverheadCameraStateUnsubscriber = _store
      .DistinctUntilChanged(state => IsOverheadCamera ? state.DeviceState.OverheadCameras?.FirstOrDefault(d => d.Id == DeviceId) : null)
      .Subscribe(state => UpdateCameraState(IsOverheadCamera ? state.DeviceState.OverheadCameras?.FirstOrDefault(d => d.Id == DeviceId) : null));
    // Non-overhead tiles key on null here, so for them only status changes get through. Once not
    // Running those clear Detections, and while Running the null value leaves the boxes as they
    // are.
    _analysisStateUnsubscriber = _store
      .DistinctUntilChanged(state => (IsOverheadCamera ? state.AnalysisState.VisualizationDetections : null, state.McoState.Status))
      .Subscribe(state => UpdateAnalysisState(IsOverheadCamera && DeviceId == _overlayOverheadCameraId ? state.AnalysisState.VisualizationDetections?.FirstOrDefault(d => d.CameraId == DeviceId) : null, state.McoState.Status));
    // The PTZ zoom and the analysed FOV both feed the same crop judgement, so a change to either
    // re-evaluates the crop.
    _ptzUnsubscriber = _store
      .DistinctUntilChanged(s => s.DeviceState.PtzInfos?.FirstOrDefault(p => p.CameraId == DeviceId)?.Zoom)
      .Subscribe(_ => UpdateCropJudge());
    _fovUnsubscriber = _store
      .DistinctUntilChanged(s => s.AnalysisState.FieldOfViews?.FirstOrDefault(f => f.CameraId == DeviceId)?.Angle?.Horizontal)
      .Subscribe(_ => UpdateCropJudge());
  }
  /// <summary>
  /// 自動制御モード 切り替え。
  /// </summary>
  public DelegateCommand<bool?> OnAutoControlModeChanged {
    // Created on first access; ObservesProperty re-queries CanExecute whenever
    // CanAutoControlModeChange is raised.
    get => _onAutoControlModeChanged ??= new DelegateCommand<bool?>(
      value => AutoControlModeChanged(value),
      _ => CanAutoControlModeChange)
      .ObservesProperty(() => CanAutoControlModeChange);
  }
  /// <summary>
  /// 自動制御モードのオン/オフの状態。
  /// </summary>
  public bool IsAutoControlModeOn {
    get => _isAutoControlModeOn;
    set => SetProperty(ref _isAutoControlModeOn, value);
  }
  /// <summary>
  /// 自動制御モードが変更可能かどうか。
  /// </summary>
  public bool CanAutoControlModeChange {
    get => _canAutoControlModeChange;
    set => SetProperty(ref _canAutoControlModeChange, value);
  }
  public TallyLampState TallyStatus {
    set => SetProperty(ref _tallyState, value);
    get => _tallyState;
  }
  /// <summary>
  /// Width and height scale the normalised detection boxes in UpdateAnalysisState. The extra
  /// RaisePropertyChanged sends a notification even when SetProperty found the value unchanged.
  /// </summary>
  public double ImageAreaWidth {
    get => _imageAreaWidth;
    set {
      SetProperty(ref _imageAreaWidth, value);
      RaisePropertyChanged("ImageAreaWidth");
    }
  }
  public double ImageAreaHeight {
    get => _imageAreaHeight;
    set {
      SetProperty(ref _imageAreaHeight, value);
      RaisePropertyChanged("ImageAreaHeight");
    }
  }
  public string? MacAddress {
    // A null stored value is replaced by an empty string on read, so callers of the getter never
    // see null.
    get => _macAddress ??= string.Empty;
    set => SetProperty(ref _macAddress, value);
  }
  public int Order {
    get => _order;
    set {
      SetProperty(ref _order, value);
      // Row and Column are derived from Order, so they have to be re-raised for the grid to move
      // the tile.
      RaiseLayoutChanged();
    }
  }
  // 行数プロパティ
  public int Row => _order / 3 * 2;
  public BitmapImage CameraImage { get; set; }
  public Rect CameraViewbox {
    get => _cameraViewbox;
    set => SetProperty(ref _cameraViewbox, value);
  }

  // 列数プロパティ
  public int Column => _order % 3;
  public VideoStatus VideoStatus {
    get => _videoStatus;
    set => SetProperty(ref _videoStatus, value);
  }

  public int VirtualCameraId {
    get => _virtualCameraId;
    set => SetProperty(ref _virtualCameraId, value);
  }
  public string? CameraName {
    set => SetProperty(ref _cameraName, value);
    get => _cameraName;
  }
  public bool CanPowerOn {
    set => SetProperty(ref _canPowerOn, value);
    get => _canPowerOn;
  }
  public bool CanReconnect {
    set => SetProperty(ref _canReconnect, value);
    get => _canReconnect;
  }
  private bool _canReconnect;
  private bool _canPowerOn;
  private TallyLampState _tallyState;
  private int _deviceId;
  private int _virtualCameraId;

  /// <summary>
  /// デバイスID。
  /// </summary>
  public int DeviceId {
    get => _deviceId;
    set => SetProperty(ref _deviceId, value);
  }

  /// <summary>
  /// 俯瞰カメラか
  /// </summary>
  private bool _isOverheadCamera;
  public bool IsOverheadCamera {
    get => _isOverheadCamera;
    set => SetProperty(ref _isOverheadCamera, value);
  }

  // 検出結果プロパティ
  public ObservableCollection<DetectionViewModel> Detections {
    get => _detections;
    set => SetProperty(ref _detections, value);
  }

  /// <summary>
  /// 「起動」ボタン クリック。
  /// </summary>
  public DelegateCommand OnPowerOnButtonClicked {
    // The command is enabled only while CanPowerOn is true, which UpdateMonitoredCamera and
    // UpdateRunningState keep in step with the device running state.
    get => _onPowerOnButtonClicked ??= new DelegateCommand(ExecutePowerOn, () => CanPowerOn)
        .ObservesProperty(() => CanPowerOn);
  }
  /// <summary>
  /// 「接続」ボタン クリック。
  /// </summary>
  public DelegateCommand OnConnectButtonClicked {
    get => _onConnectButtonClicked ??= new DelegateCommand(ExecuteConnect, () => CanReconnect)
        .ObservesProperty(() => CanReconnect);
  }
  /// <summary>
  /// 上ボタン。
  /// </summary>
  public DelegateCommand OnUpButtonClicked {
    get {
      // The enable flag comes from the inherited role settings; direction handling is in
      // UpButtonClicked.
      return _onUpButtonClicked ??= new DelegateCommand(UpButtonClicked, () => IsUpButtonEnabled)
      .ObservesProperty(() => IsUpButtonEnabled);
    }
  }
  /// <summary>
  /// 下ボタン。
  /// </summary>
  public DelegateCommand OnDownButtonClicked {
    get {
      return _onDownButtonClicked ??= new DelegateCommand(DownButtonClicked, () => IsDownButtonEnabled)
      .ObservesProperty(() => IsDownButtonEnabled); ;
    }
  }
  /// <summary>
  /// 左ボタン。
  /// </summary>
  public DelegateCommand OnLeftButtonClicked {
    get => _onLeftButtonClicked ??= new DelegateCommand(LeftButtonClicked, () => IsLeftButtonEnabled)
      .ObservesProperty(() => IsLeftButtonEnabled);
  }
  /// <summary>
  /// 右ボタン。
  /// </summary>
  public DelegateCommand OnRightButtonClicked {
    get => _onRightButtonClicked ??= new DelegateCommand(RightButtonClicked, () => IsRightButtonEnabled)
      .ObservesProperty(() => IsRightButtonEnabled);
  }
  /// <summary>
  /// ワイドボタン。
  /// </summary>
  public DelegateCommand OnWideButtonClicked {
    get {
      // Wide shrinks the follow target size value and Tele grows it.
      return _onWideButtonClicked ??= new DelegateCommand(DecrementTargetSize, () => IsWideButtonEnabled)
      .ObservesProperty(() => IsWideButtonEnabled); ;
    }
  }
  /// <summary>
  /// テレボタン。
  /// </summary>
  public DelegateCommand OnTeleButtonClicked {
    get {
      return _onTeleButtonClicked ??= new DelegateCommand(IncrementTargetSize, () => IsTeleButtonEnabled)
      .ObservesProperty(() => IsTeleButtonEnabled); ;
    }
  }
  // 更新用メソッド
  public void UpdateMonitoredCamera(Camera? device, MonitoredCamera? current, MonitoredCamera? area, int order, VideoStatus videoStatus, string cameraName, Role? role, int virtualCameraId, bool isOverheadCamera) {
    // MAC address precedence: the device's own value, then the previous tile's value, then empty.
    MacAddress = device != null ? device.MacAddressFromDevice : current != null ? current.MacAddress : string.Empty;
    Order = order;
    CameraImage = area?.CameraImage;
    // With no device the tile always shows Unset, whatever status was passed in.
    VideoStatus = device == null ? VideoStatus.Unset : videoStatus;
    VirtualCameraId = virtualCameraId;
    CameraName = (string.IsNullOrEmpty(cameraName) ? Properties.Resources.notSet : cameraName) ?? string.Empty;
    _roleInfo = role ?? new Role();
    // Power-on and reconnect share one rule: both are enabled only when the device exists and its
    // RunningState is Completed.
    CanPowerOn = CanReconnect = device != null && device.RunningState == FunctionRunningState.Completed;
    DeviceId = device?.Id ?? 0;
    IsOverheadCamera = isOverheadCamera;
  }
  /// <summary>
  /// 描画メソッド。
  /// </summary>
  public void Draw() {
      // The image object is replaced from outside, so the view only redraws after this
      // notification.
      RaisePropertyChanged(nameof(CameraImage));
  }
  /// <summary>
  /// レイアウト変更を通知するメソッド。
  /// </summary>
  public void RaiseLayoutChanged() {
    RaisePropertyChanged(nameof(Row));
    RaisePropertyChanged(nameof(Column));
  }
  /// <summary>
  /// リソースの解放を行うメソッド。
  /// </summary>
  public void Dispose() {
    // Ends every store subscription. After this the tile no longer reacts to state changes, but a
    // crop confirmation that is already waiting can still finish.
    _mcoStateUnsubscriber.Dispose();
    _mcoCameraUnsubscriber.Dispose();
    _runningCameraStateUnsubscriber.Dispose();
    _runningOverheadCameraStateUnsubscriber.Dispose();
    _roleUnsubscriber.Dispose();
    _analysisStateUnsubscriber.Dispose();
    _ptzUnsubscriber.Dispose();
    _fovUnsubscriber.Dispose();
  }
  /// <summary>
  /// カメラ状態変更
  /// </summary>
  public void McoCameraStateChange(List<McoCamera> mcoCameras, MachineStatus state, List<Camera>? cameras) {
    // Both lookups match on this tile's device id; a null list behaves like a missing entry.
    var mcoCamera = mcoCameras is null ? null : mcoCameras.FirstOrDefault(c => c.Id == _deviceId);
    var camera = cameras is null ? null : cameras.FirstOrDefault(c => c.Id == _deviceId);
    // Switching is allowed only while the machine is Running and the device is in
    // DeviceState.Cameras.
    CanAutoControlModeChange = state == MachineStatus.Running && camera != null;

    // Without an MCO entry the displayed auto-control state is left as it was; with one, it shows
    // On only when the machine is Running and AutoControl is On.
    if (mcoCamera != null) {
      IsAutoControlModeOn = state == MachineStatus.Running && mcoCamera?.AutoControl == OnOff.On;
    }
  }

  /// <summary>
  /// 現在のロール情報を取得。
  /// </summary>
  static Role CurrentRole(State state, int virtualCameraId) {
    // Resolves the chain active role set, then the relationship for this virtual camera, then the
    // role. A break anywhere yields an empty Role rather than null.
    var roleSet = state.McoState.RoleSets?.Find(x => x.Id == state.McoState.ActiveRoleSet?.Id);
    var rel = roleSet?.RelationshipsDiagram?.Find(x => x.VirtualCameraId == virtualCameraId);
    return (rel is null ? null : state.McoState.Roles?.Find(x => x.Id == rel.RoleId)) ?? new();
  }

  private static double Clamp(double v, double min, double max) {
    if (v < min)
      return min;
    if (v > max)
      return max;
    return v;
  }

  /// <summary>
  /// 「起動」ボタン 押下処理。
  /// </summary>
  private void ExecutePowerOn() {

    // The power-on action takes a list, so this tile's single MAC address is wrapped in one.
    var hosts = new List<string> { MacAddress };
    _store.Dispatch(new ExecutePowerOnClickedAction { MacAddresses = hosts });
  }

  /// <summary>
  /// 「接続」ボタン 押下処理。
  /// </summary>
  private void ExecuteConnect() {
    _store.Dispatch(new ReConnectButtonClickedAction() { Id = _deviceId, MacAddress = MacAddress, IsOverheadCamera = IsOverheadCamera });
  }

  /// <summary>
  ///  カメラ起動状態更新処理
  /// </summary>
  /// <param name="device">デバイス情報</param>
  private void UpdateCameraState(Camera? device) {
    UpdateRunningState(device);
    UpdateTallyState(device);
  }

  /// <summary>
  /// カメラ起動状態更新処理
  /// </summary>
  /// <param name="device">デバイス情報</param>
  private void UpdateRunningState(Camera? device) {
    // Null device (for example, the other camera kind) disables both buttons.
    CanPowerOn = CanReconnect = device?.RunningState == FunctionRunningState.Completed;
  }

  /// <summary>
  /// タリー状態更新処理
  /// </summary>
  /// <param name="device">デバイス情報</param>
  private void UpdateTallyState(Camera? device) {
    // The lamp mode is shown only for RTSP, streaming-server or Evcam devices with TallyLamp set;
    // everything else shows None.
    TallyStatus = IsCaptureSupportedDevice(device) && device?.TallyLamp == true ? device.TallyLampMode : TallyLampState.None;
  }

  /// <summary>
  ///  解析状態更新処理
  /// </summary>
  /// <param name="state">状態</param>
  private void UpdateAnalysisState(VisualizationDetection? value, MachineStatus state) {
    // カメラの起動状態に依存
    if (state != MachineStatus.Running) {
      // Any status other than Running drops all boxes.
      Detections.Clear();
      return;
    }

    // A null detection while Running keeps the previous boxes rather than clearing them.
    if (value == null) {
      return;
    }

    Detections.Clear();
    if (value.Objects != null) {
      foreach (var o in value.Objects) {
        // Boxes arrive normalised 0-1 and are scaled to the current image area; a box X of 0.25
        // with a 640-wide area gives 160.
        Detections.Add(new DetectionViewModel {
          X = o.Box.X * ImageAreaWidth,
          Y = o.Box.Y * ImageAreaHeight,
          Width = o.Box.Width * ImageAreaWidth,
          Height = o.Box.Height * ImageAreaHeight,
          Score = o.Score.Level,
          Status = o.Score.Status
        });
      }
    }
  }

  /// <summary>
  /// キャプチャ可能なデバイスかどうか
  /// </summary>
  private bool IsCaptureSupportedDevice(Camera? camera) {
    if (camera?.DeviceType == null) {
      return false;
    }

    return camera.DeviceType.Type switch {
      ConnectionDeviceType.Rtsp or
      ConnectionDeviceType.StreamingServer or
      ConnectionDeviceType.Evcam => true,
      _ => false
    };
  }

  /// <summary>
  /// DCS MCO Camera
  /// </summary>
  private void AutoControlModeChanged(bool? state) {
    if (state is not null) {
      // The MCO camera entry is looked up by device id, or a new one is created when it is
      // missing. Its AutoControl is set from the checkbox value and the entry goes out with the
      // update request.
      var camera = _store.GetState().McoState.Cameras.FirstOrDefault((c) => c.Id == _deviceId) ?? new();
      camera.AutoControl = state is not null ? ((bool)state ? OnOff.On : OnOff.Off) : OnOff.Off;
      _store.Dispatch(new UpdateMcoCameraRequestedAction() { Id = _deviceId, Camera = camera });
    }
  }

  /// <summary>
  /// 上ボタン処理。
  /// </summary>
  private void UpButtonClicked() {
    // IsFrameMove flips meaning: in frame mode Up raises the vertical offset, otherwise it lowers
    // it, so the head mark moves the other way from the frame.
    if (IsFrameMove) {
      IncrementHeadVerticalOffset();
    }
    else {
      DecrementHeadVerticalOffset();
    }
  }

  /// <summary>
  /// 下ボタン処理。
  /// </summary>
  private void DownButtonClicked() {
    if (IsFrameMove) {
      DecrementHeadVerticalOffset();
    }
    else {
      IncrementHeadVerticalOffset();
    }
  }

  /// <summary>
  /// 右ボタン処理。
  /// </summary>
  private void RightButtonClicked() {
    if (IsFrameMove) {
      IncrementHeadHorizontalOffset();
    }
    else {
      DecrementHeadHorizontalOffset();
    }
  }

  /// <summary>
  /// 左ボタン処理。
  /// </summary>
  private void LeftButtonClicked() {
    if (IsFrameMove) {
      DecrementHeadHorizontalOffset();
    }
    else {
      IncrementHeadHorizontalOffset();
    }
  }

  /// <summary>
  /// ヘッドドット上下を増加。
  /// </summary>
  private void IncrementHeadVerticalOffset() {
    // The offset stays within -15..15 and moves one HeadVerticalOffset step of 5. The compound
    // assignment also updates the inherited property before dispatch, and a value that is not a
    // defined HeadVerticalOffset is sent as 15.
    if (_roleInfo.Follower is not null && FollowHeadVerticalOffset < 15) {
      var inc = (HeadVerticalOffset)(Enum.IsDefined(typeof(HeadVerticalOffset), FollowHeadVerticalOffset += 5) ? FollowHeadVerticalOffset : 15);
      _store.Dispatch(new RoleDetailFollowHeadVerticalOffsetChangedActions { Id = _roleInfo.Id, Value = inc });
    }
  }

  /// <summary>
  /// ヘッドドット上下を減少。
  /// </summary>
  private void DecrementHeadVerticalOffset() {
    // Mirror of the increment: an undefined value after decrementing is sent as -15.
    if (_roleInfo.Follower is not null && FollowHeadVerticalOffset > -15) {
      var dec = (HeadVerticalOffset)(Enum.IsDefined(typeof(HeadVerticalOffset), FollowHeadVerticalOffset -= 5) ? FollowHeadVerticalOffset : -15);
      _store.Dispatch(new RoleDetailFollowHeadVerticalOffsetChangedActions { Id = _roleInfo.Id, Value = dec });
    }
  }

  /// <summary>
  /// ヘッドドット左右を増加。
  /// </summary>
  private void IncrementHeadHorizontalOffset() {
    if (_roleInfo.Follower is not null && FollowHeadHorizontalOffset < 15) {
      // Horizontal offsets use a plain int in -15..15. The increment changes the inherited
      // property and dispatches the new value.
      _store.Dispatch(new RoleDetailFollowHeadHorizontalOffsetChangedActions { Id = _roleInfo.Id, Value = ++FollowHeadHorizontalOffset });
    }
  }

  /// <summary>
  /// ヘッドドット左右を減少。
  /// </summary>
  private void DecrementHeadHorizontalOffset() {
    if (_roleInfo.Follower is not null && FollowHeadHorizontalOffset > -15) {
      _store.Dispatch(new RoleDetailFollowHeadHorizontalOffsetChangedActions { Id = _roleInfo.Id, Value = --FollowHeadHorizontalOffset });
    }
  }

  /// <summary>
  /// 枠サイズを増加。
  /// </summary>
  private void IncrementTargetSize() {
    if (_roleInfo.Follower is not null && FollowTargetSize < RoleFollowTargetSizeMax) {
      // The current size is rounded into the range for the follow type (4..16 for close-up, -12..8
      // otherwise), and one above it is dispatched. The inherited property itself is left
      // unchanged.
      var targetSizeValue = RoleUtils.IsCloseUpFollowing(_roleInfo) ? TargetSizeIconMapper.ValidateAndRoundToInt(FollowTargetSize, 4, 16) : TargetSizeIconMapper.ValidateAndRoundToInt(FollowTargetSize, -12, 8);
      _store.Dispatch(new RoleDetailFollowTargetSizeChangedActions { Id = _roleInfo.Id, Value = ++targetSizeValue });
    }
  }

  /// <summary>
  /// 枠サイズを減少。
  /// </summary>
  private void DecrementTargetSize() {
    if (_roleInfo.Follower is not null && FollowTargetSize > RoleFollowTargetSizeMin) {
      // Same rounding as IncrementTargetSize, then one below the rounded value is dispatched.
      var targetSizeValue = RoleUtils.IsCloseUpFollowing(_roleInfo) ? TargetSizeIconMapper.ValidateAndRoundToInt(FollowTargetSize, 4, 16) : TargetSizeIconMapper.ValidateAndRoundToInt(FollowTargetSize, -12, 8);
      _store.Dispatch(new RoleDetailFollowTargetSizeChangedActions { Id = _roleInfo.Id, Value = --targetSizeValue });
    }
  }

  /// <summary>
  /// 2倍切り替え
  /// </summary>
  /// <param name="enable">true のとき 2 倍クロップ ON</param>
  /// <param name="centerX">中心 X (0-1)</param>
  /// <param name="centerY">中心 Y (0-1)</param>
  private void SetZoom2x(bool enable,
                               double centerX = .5, double centerY = .5) {
    // Confirmation continuations can run off the UI thread, so the call re-enters itself through
    // the dispatcher before touching the bound viewbox.
    if (!_uiDispatcher.CheckAccess()) {
      _uiDispatcher.InvokeAsync(() => SetZoom2x(enable, centerX, centerY));
      return;
    }

    if (!enable) {
      CameraViewbox = new(0, 0, 1, 1);
      return;
    }

    // 幅0.5両側0.25余白確保
    var x = Clamp(centerX - 0.25, 0.0, 0.5);
    var y = Clamp(centerY - 0.25, 0.0, 0.5);

    CameraViewbox = new(x, y, 0.5, 0.5);
  }

  /// <summary>
  /// 判定条件を処理中変化検知器に入力
  /// </summary>
  private void UpdateCropJudge() {
    // Crop applies only to non-overhead tiles that have a device.
    if (IsOverheadCamera || DeviceId == 0)
      return;

    State state = _store.GetState();

    // The PTZ zoom is stored as text; unparsable or missing text stops the judgement here.
    double? camVal = double.TryParse(
      state.DeviceState?.PtzInfos?
        .FirstOrDefault(p => p.CameraId == DeviceId)?.Zoom,
      out var parsedCam) ? parsedCam : null;

    double? anaVal =
      state.AnalysisState.FieldOfViews?
        .FirstOrDefault(f => f.CameraId == DeviceId)?.Angle?.Horizontal;

    // Both values are needed for the ratio, so a missing one leaves the crop state and any pending
    // confirmation untouched.
    if (camVal is null || anaVal is null) {
      return;
    }

    UpdateCropJudgeCore(camVal.Value, anaVal.Value);
  }

  private void UpdateCropJudgeCore(double cam, double ana) {
    // 異常値ガード
    if (double.IsNaN(cam) || double.IsInfinity(cam) || cam <= MinCameraFov) {
      // データ異常：何もしない（現状維持）
      return;
    }
    // A zero analysed FOV is accepted; it gives ratio 0, which asks for the crop.
    if (double.IsNaN(ana) || double.IsInfinity(ana) || ana < 0.0) {
      return;
    }

    // ★ここで「最新値」を保存
    _lastCamFov = cam;
    _lastAnaFov = ana;

    // With cam 60 and ana 30 the ratio is 0.5. An uncropped tile then wants the crop (0.5 < 0.55).
    // A cropped tile at ratio 0.6 stays cropped, since 0.6 < 0.65.
    double ratio = ana / cam;
    bool nextState = _isCropEnabled ? ratio < CropOffThreshold : ratio < CropOnThreshold;

    if (nextState == _isCropEnabled) {
      // 現在の状態と同じ値が安定して出ているなら、要求していた変更はキャンセル
      LogManager.GetCurrentClassLogger().Debug("現状態と同じ");
      // A reading that agrees with the current state abandons any waiting change, so a candidate
      // must hold without interruption for the full 600 ms.
      CancelPendingCropConfirmation();
      _pendingCropState = null;
      return;
    }

    // Repeating the same candidate does not restart the timer; only a different candidate starts a
    // new wait.
    if (_pendingCropState != nextState) {
      // 候補が変わった => 新しく待機する
      LogManager.GetCurrentClassLogger().Debug("候補が変わった");
      _pendingCropState = nextState;
      RestartPendingCropConfirmation();
    }
  }

  // --- outer stabilizer ---
  private void CancelPendingCropConfirmation() {
    // The finally block clears the field even if Cancel or Dispose throws, so the next restart
    // always starts from null.
    try {
      _pendingCropCts?.Cancel();
      _pendingCropCts?.Dispose();
    } finally {
      _pendingCropCts = null;
    }
  }

  private void RestartPendingCropConfirmation() {
    CancelPendingCropConfirmation();
    _pendingCropCts = new();
    var token = _pendingCropCts.Token;
    // The task is not awaited; a later restart or cancel stops it through the token or the
    // generation check.
    var gen = ++_pendingGeneration;
    _ = ConfirmCropStateAfterStableDurationAsync(gen, token);
  }

  /// <summary>
  /// 判定が一定時間安定したか確認し、条件が満たされていればクロップ状態を確定して処理を実行します。
  /// </summary>
  /// <param name="gen">世代番号。 最新の処理かを判定するために使用されます。</param>
  /// <param name="token">キャンセルトークン。 処理のキャンセルを検知するために使用されます。</param>
  /// <returns>非同期タスク。</returns>
  private async Task ConfirmCropStateAfterStableDurationAsync(long gen, CancellationToken token) {
    try {
      // Cancellation during the wait throws TaskCanceledException, which the catch block below
      // absorbs.
      await Task.Delay(RequiredStableDuration, token);

      // キャンセルされた/更新された
      if (token.IsCancellationRequested || gen != _pendingGeneration)
        return;

      if (_pendingCropState is null) {
        return;
      }

      // ここは毎回“最新値”を読む
      double cam = _lastCamFov;
      double ana = _lastAnaFov;

      // The values are checked again because they may have changed during the wait.
      if (double.IsNaN(cam) || double.IsInfinity(cam) || cam <= MinCameraFov) {
        return;
      }
      if (double.IsNaN(ana) || double.IsInfinity(ana) || ana < 0.0) {
        return;
      }

      double ratio = ana / cam;
      bool current = _isCropEnabled ? ratio < CropOffThreshold : ratio < CropOnThreshold;

      // “候補を満たしていて”、“現状態と違う”なら確定
      if (current == _pendingCropState && current != _isCropEnabled) {
        _isCropEnabled = current;
        _pendingCropState = null;

        // The view is updated first, then the store is told the new crop state, keyed by this
        // tile's MAC address.
        SetZoom2x(_isCropEnabled);

        _store?.Dispatch(new CropUpdatedAction {
          MacAddress = MacAddress,
          CropState = _isCropEnabled
        });
        return;
      }

      // 満たしていない（途中で戻った or もう同じ状態）
      _pendingCropState = null;
    } catch (TaskCanceledException) {
      // allow
    }
  }

  // --- end stabilizer ---
}
