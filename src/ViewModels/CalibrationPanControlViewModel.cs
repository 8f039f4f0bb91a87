/*
 * Connects a panel's pan buttons and pan slider to the Redux store so that they drive the selected
 * camera. The constructor subscribes to two dialog events and to two filtered streams of store
 * state. Changes to the camera selection, overhead mode or camera lists recompute CanControl and
 * the slider. Changes to the PtzInfos lists only refresh the slider. Button presses and slider
 * releases become dispatched actions, gated by CanControl. Either dialog event disposes
 * everything, and each Dispose call after the first does nothing.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using NLog;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// カメラ雲台設定[水平]パン部分の ビューモデル
/// </summary>
public class CalibrationPanControlViewModel : BindableBase, IDisposable
{
    #region Private field

    /// <summary>
    /// Reduxのストア
    /// </summary>
    private readonly IStore<State> _store;

    /// <summary>
    /// イベントアグリゲーター
    /// </summary>
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// 計測ウインドウイベント購読トークン
    /// </summary>
    private readonly SubscriptionToken _cameraMeasurementToken;

    /// <summary>
    /// カメラ雲台設定ダイアログイベント購読トークン
    /// </summary>
    private readonly SubscriptionToken _ptzSettingToken;

    /// <summary>
    /// 破棄フラグ
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// CanControl値
    /// </summary>
    private bool _canControl;

    /// <summary>
    /// スライダー値変更中フラグ
    /// </summary>
    private bool _isSliderValueChanging;

    /// <summary>
    /// スライダー値
    /// </summary>
    private double _sliderValue;

    /// <summary>
    /// スライダー最大値
    /// </summary>
    private double _sliderMaxValue = 36000 / 2;

    /// <summary>
    /// スライダー最小値
    /// </summary>
    private double _sliderMinValue = -36000 / 2;

    /// <summary>
    /// スライダー値変更
    /// </summary>
    private DelegateCommand<double?>? _onSliderValueChanged;

    /// <summary>
    /// 購読解除を一括で行うためのCompositeDisposableを初期化
    /// </summary>
    private readonly CompositeDisposable _disposables = [];

    #endregion

    #region コンストラクタ

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CalibrationPanControlViewModel(
        IStore<State> store,
        IEventAggregator? eventAggregator = null)
    {
        _store = store;
        // Without an injected aggregator a private EventAggregator is created, so the
        // dialog-closed handlers only run if something publishes on that same instance.
        _eventAggregator = eventAggregator ?? new EventAggregator();

        // イベント購読（計測ウインドウの購読）
        _cameraMeasurementToken = _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>()
              .Subscribe(OnDialogClosed);

        // イベント購読（カメラ雲台設定画面の購読）
        _ptzSettingToken = _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>()
            .Subscribe(OnDialogClosed);

        // Stateの選択されてるカメラ番号、カメラの一覧、カメラの状態を監視してカメラ固有の状態を更新
        IDisposable cameraDisposable = _store
            .DistinctUntilChanged(state => new {
                state.ApplicationState.SelectedCameraNo,
                state.CalibrationSettingState.IsOverheadCamera,
                state.DeviceState.Cameras,
                state.DeviceState.OverheadCameras
            })
            .Subscribe(state =>
            {
                // Both values are recomputed together because switching camera or overhead mode
                // changes which Camera and which PtzInfo apply.
                UpdateCanControl(GetSelectedCamera(state));
                UpdateSliderValue(GetSelectedPtzInfo(state));
            });
        _disposables.Add(cameraDisposable);

        // The anonymous key compares each property with its own Equals, which for the lists means
        // by reference. A reducer that puts a new PtzInfos list in state triggers this refresh,
        // but changing items inside the same list does not.
        IDisposable disposable = _store
            .DistinctUntilChanged(state => new {
                state.DeviceState.PtzInfos,
                state.DeviceState.OverheadPtzInfos,
            })
            .Subscribe(state =>
            {
                UpdateSliderValue(GetSelectedPtzInfo(state));
            });

        _disposables.Add(disposable);
    }

    #endregion

    #region プロパティ

    /// <summary>
    /// パー、ティルト操作可否フラグ
    /// </summary>
    public bool CanControl
    {
        get { return _canControl; }
        set { SetProperty(ref _canControl, value); }
    }

    /// <summary>
    /// スライダー値変更中フラグ
    /// </summary>
    public bool IsSliderValueChanging
    {
        get { return _isSliderValueChanging; }
        set { SetProperty(ref _isSliderValueChanging, value); }
    }

    /// <summary>
    /// スライダー値
    /// </summary>
    public double PanSliderValue
    {
        get { return _sliderValue; }
        set { SetProperty(ref _sliderValue, value); }
    }

    /// <summary>
    /// スライダー最大値
    /// </summary>
    public double PanSliderMaxValue
    {
        get { return _sliderMaxValue; }
        set { SetProperty(ref _sliderMaxValue, value); }
    }

    /// <summary>
    /// スライダー最小値
    /// </summary>
    public double PanSliderMinValue
    {
        get { return _sliderMinValue; }
        set { SetProperty(ref _sliderMinValue, value); }
    }

    #endregion

    #region コマンド

    /// <summary>
    /// パー左ボタン押下
    /// </summary>
    public DelegateCommand OnPanLeftButtonDown => new(() =>
    {
        // The getter builds a new command on every read. All three buttons go through
        // DispatchPanButtonUpDownAction, which drops the press while CanControl is false.
        DispatchPanButtonUpDownAction(PanParameter.Left);
    });

    /// <summary>
    /// パー右ボタン押下
    /// </summary>
    public DelegateCommand OnPanRightButtonDown => new(() =>
    {
        DispatchPanButtonUpDownAction(PanParameter.Right);
    });

    /// <summary>
    /// パーティルト停止ボタン押下(リリース)
    /// </summary>
    public DelegateCommand OnPanStopTiltStopButtonUp => new(() =>
    {
        DispatchPanButtonUpDownAction(PanParameter.Stop);
    });

    /// <summary>
    /// スライダー値変更開始
    /// </summary>
    public DelegateCommand OnSliderValueChanging => new(() =>
    {
        // Set when a drag starts, so UpdateSliderValue stops copying the reported pan into the
        // slider until OnSliderValueChanged clears the flag.
        IsSliderValueChanging = true;
    });

    /// <summary>
    /// スライダー値変更
    /// </summary>
    public DelegateCommand<double?> OnSliderValueChanged => _onSliderValueChanged ??= new DelegateCommand<double?>(ticks =>
    {
        // Ticks comes from the view, may be null, and is dispatched unchanged. Clearing the flag
        // afterwards lets reported positions move the slider again.
        _store.Dispatch(new PanSliderValueChangedAction() { Ticks = ticks });
        IsSliderValueChanging = false;
    }, _ => CanControl).ObservesProperty(() => CanControl);

    #endregion

    #region パブリック メソッド

    /// <summary>
    /// リソースを破棄します。
    /// </summary>
    public void Dispose()
    {
        // Guarded by _disposed so the teardown runs once. Either dialog-closed event reaches this
        // method, and a later call from the owner then does nothing.
        if (!_disposed)
        {
            _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Unsubscribe(_cameraMeasurementToken);
            _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Unsubscribe(_ptzSettingToken);

            // Ends both store subscriptions. Anything added to a disposed CompositeDisposable is
            // disposed at once.
            _disposables.Dispose();

            _disposed = true;
        }
    }

    #endregion

    #region プライベート メソッド

    /// <summary>
    /// 選択されているカメラを取得する
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private Camera? GetSelectedCamera(State s)
    {
        // Overhead mode searches OverheadCameras, otherwise Cameras. FirstOrDefault gives null
        // when no Id equals SelectedCameraNo, and UpdateCanControl treats that as not
        // controllable.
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
    /// 選択されているパン・チルト情報を取得する
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private PtzInfo? GetSelectedPtzInfo(State s)
    {
        if (s.CalibrationSettingState.IsOverheadCamera)
        {
            // Matches on CameraId rather than Id. A null result makes UpdateSliderValue keep the
            // slider's current value and limits.
            return s.DeviceState.OverheadPtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo);
        }
        else
        {
            return s.DeviceState.PtzInfos.FirstOrDefault(c => c.CameraId == s.ApplicationState.SelectedCameraNo);
        }
    }

    /// <summary>
    /// 計測ウインドウダイアログが閉じられたときの処理
    /// </summary>
    /// <param name="e"></param>
    private void OnDialogClosed(CameraMeasurementDialogEvent e) => Dispose();
    /// <summary>
    /// カメラ雲台設定ダイアログが閉じられたときの処理
    /// </summary>
    /// <param name="e"></param>
    private void OnDialogClosed(PtzSettingDialogEvent e) => Dispose();

    /// <summary>
    /// PAN ボタン押下アクション
    /// </summary>
    /// <param name="parameter"></param>
    private void DispatchPanButtonUpDownAction(PanParameter parameter)
    {
        // Start and stop presses alike are dispatched only while control is allowed.
        if (CanControl)
        {
            // カメラ稼働を最短にするため100ms操作不可にする
            if (parameter == PanParameter.Stop)
            {
                // A stop clears control for 100 ms, so further presses in that window are dropped.
                // The stop itself is still dispatched below because the check has already passed.
                DisablePtzfShortTime();
            }

            _store.Dispatch(new PanButtonUpDownAction() { Parameter = parameter });
        }
    }

    /// <summary>
    /// 操作可否フラグを更新
    /// </summary>
    /// <param name="camera"></param>
    private void UpdateCanControl(Camera? camera)
    {
        LogManager.GetCurrentClassLogger().Debug("CanControl：");

        // Reset first, so a null camera leaves control off. For example, state Connectable with
        // type REMOTE_CAMERA gives true, but the same state with a null DeviceType gives false,
        // because null?.Type compares unequal.
        CanControl = false;

        if (camera != null)
        {
            CanControl = (camera.State == CameraState.Connecting || camera.State == CameraState.Connectable) && camera.DeviceType?.Type == ConnectionDeviceType.REMOTE_CAMERA;
        }
    }

    /// <summary>
    /// スライダー値を更新
    /// </summary>
    /// <param name="ptzInfo"></param>
    private void UpdateSliderValue(PtzInfo? ptzInfo)
    {
        LogManager.GetCurrentClassLogger().Debug("Pan：");

        // Value and limits are all copied from the same PtzInfo. For example, Pan "1234.5" with
        // limits "18000" and "-18000" sets the slider to 1234.5 within ±18000.
        if (ptzInfo != null && !IsSliderValueChanging)
        {
            PanSliderValue = ParseDouble(ptzInfo.Pan);
            PanSliderMaxValue = ParseDouble(ptzInfo.MaximumPan);
            PanSliderMinValue = ParseDouble(ptzInfo.MinimumPan);
        }


    }

    /// <summary>
    /// 100ms操作不可にする
    /// </summary>
    private async void DisablePtzfShortTime()
    {
        // Writes the backing field, so no PropertyChanged is raised. Bindings and the slider
        // command's CanExecute do not see this change; only the CanControl check in
        // DispatchPanButtonUpDownAction does.
        _canControl = false;
        await Task.Delay(100);
        _canControl = true;
    }

    #endregion

    #region 静的メソッド

    /// <summary>
    /// 値のフォーマット
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    internal static double ParseDouble(string value)
    {
        // decimal.TryParse uses the current culture. Null, empty or unparsable text yields 0, so
        // "-4500" gives -4500.0 and "abc" gives 0.
        if (!decimal.TryParse(value, out var d))
        {
            return 0;
        }

        return (double)d;
    }

    #endregion
}
