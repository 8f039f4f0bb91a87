/*
 * Connects a panel's tilt buttons and tilt slider to the Redux store so that they drive the
 * selected camera. Two filtered state streams feed CanControl and the slider's value and limits
 * from the selected Camera and PtzInfo. Button presses and slider releases go back to the store as
 * tilt actions. IsSliderValueChanging keeps store updates from moving the slider during a drag.
 * Closing either related dialog disposes the subscriptions, and each later Dispose call does
 * nothing.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// カメラ雲台設定[垂直]チルト部分の ビューモデル
/// </summary>
public class CalibrationTiltControlViewModel : BindableBase, IDisposable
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
    private double _sliderMaxValue = 36000 / 4;

    /// <summary>
    /// スライダー最小値
    /// </summary>
    private double _sliderMinValue = -36000 / 12;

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
    public CalibrationTiltControlViewModel(
        IStore<State> store,
        IEventAggregator? eventAggregator = null)
    {
        _store = store;
        // A fallback aggregator created here is private to this instance, so the dialog events
        // only arrive if a publisher uses this same object.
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
                   state.DeviceState.OverheadCameras,
               })
               .Subscribe(state =>
               {
                   // A new selection or a new camera list can change both the controllability and
                   // the PtzInfo to show, so both are refreshed.
                   UpdateCanControl(GetSelectedCamera(state));
                   UpdateSliderValue(GetSelectedPtzInfo(state));
               });
        _disposables.Add(cameraDisposable);

        // Fires only when a new list reference is stored for PtzInfos or OverheadPtzInfos, since
        // anonymous-type equality compares the lists by reference.
        IDisposable ptzInfoDisposable = _store
            .DistinctUntilChanged(state => new {
                state.DeviceState.PtzInfos,
                state.DeviceState.OverheadPtzInfos,
            })
            .Subscribe(state =>
            {
                UpdateSliderValue(GetSelectedPtzInfo(state));
            });
        _disposables.Add(ptzInfoDisposable);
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
    public double TiltSliderValue
    {
        get { return _sliderValue; }
        set { SetProperty(ref _sliderValue, value); }
    }

    /// <summary>
    /// スライダー最大値
    /// </summary>
    public double TiltSliderMaxValue
    {
        get { return _sliderMaxValue; }
        set { SetProperty(ref _sliderMaxValue, value); }
    }

    /// <summary>
    /// スライダー最小値
    /// </summary>
    public double TiltSliderMinValue
    {
        get { return _sliderMinValue; }
        set { SetProperty(ref _sliderMinValue, value); }
    }

    #endregion

    #region コマンド

    /// <summary>
    /// チルトアップボタン押下
    /// </summary>
    public DelegateCommand OnTiltUptButtonDown => new(() =>
    {
        // A fresh command is built on each read of the property. Up, Down and Stop all pass
        // through DispatchTiltButtonUpDownAction.
        DispatchTiltButtonUpDownAction(TiltParameter.Up);
    });

    /// <summary>
    /// チルトダウンボタン押下
    /// </summary>
    public DelegateCommand OnTiltDownButtonDown => new(() =>
    {
        DispatchTiltButtonUpDownAction(TiltParameter.Down);
    });

    /// <summary>
    /// パーティルト停止ボタン押下(リリース)
    /// </summary>
    public DelegateCommand OnPanStopTiltStopButtonUp => new(() =>
    {
        DispatchTiltButtonUpDownAction(TiltParameter.Stop);
    });

    /// <summary>
    /// スライダー値変更開始
    /// </summary>
    public DelegateCommand OnSliderValueChanging => new(() =>
    {
        // Marks the start of a drag. UpdateSliderValue ignores reported tilt and limits until the
        // drop clears this flag.
        IsSliderValueChanging = true;
    });

    /// <summary>
    /// スライダー値変更
    /// </summary>
    public DelegateCommand<double?> OnSliderValueChanged => _onSliderValueChanged ??= new DelegateCommand<double?>(ticks =>
    {
        // Ticks is nullable and is forwarded unchanged in TiltSliderValueChangedAction. The flag
        // is cleared afterwards so reported values take effect again.
        _store.Dispatch(new TiltSliderValueChangedAction() { Ticks = ticks });
        IsSliderValueChanging = false;
    }, _ => CanControl).ObservesProperty(() => CanControl);

    #endregion

    #region パブリック メソッド

    /// <summary>
    /// リソースを破棄します。
    /// </summary>
    public void Dispose()
    {
        // The _disposed check lets the dialog-closed handlers and the owner both call this method
        // while unsubscribing only once.
        if (!_disposed)
        {
            _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Unsubscribe(_cameraMeasurementToken);
            _eventAggregator.GetEvent<PubSubEvent<PtzSettingDialogEvent>>().Unsubscribe(_ptzSettingToken);

            // Ends both store subscriptions held in the composite.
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
    private static Camera? GetSelectedCamera(State s)
    {
        // Static because it reads only the passed State. The list chosen depends on overhead mode,
        // and null means no camera has SelectedCameraNo as its Id.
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
    private static PtzInfo? GetSelectedPtzInfo(State s)
    {
        if (s.CalibrationSettingState.IsOverheadCamera)
        {
            // Uses CameraId and the list that matches the overhead flag. A null result leaves the
            // slider untouched.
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
    /// Tilt ボタン押下アクション
    /// </summary>
    /// <param name="parameter"></param>
    private void DispatchTiltButtonUpDownAction(TiltParameter parameter)
    {
        // Reads the backing field directly. It holds the same value as CanControl, including while
        // DisablePtzfShortTime has it cleared.
        if (_canControl)
        {
            // カメラ稼働を最短にするため100ms操作不可にする
            if (parameter == TiltParameter.Stop)
            {
                // A stop blocks further presses for 100 ms. The stop is still dispatched because
                // the check above has already passed.
                DisablePtzfShortTime();
            }

            _store.Dispatch(new TiltButtonUpDownAction() { Parameter = parameter });
        }
    }

    /// <summary>
    /// 操作可否フラグを更新
    /// </summary>
    /// <param name="camera"></param>
    private void UpdateCanControl(Camera? camera)
    {
        // Starting from false means a null camera ends up not controllable. Otherwise the camera
        // must be Connecting or Connectable and of type REMOTE_CAMERA; a null DeviceType fails the
        // type check.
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
        if (ptzInfo != null)
        {
            // Skipped while dragging so the thumb is not pulled back to the reported tilt. For
            // example, Tilt "250" with limits "9000" and "-3000" gives 250 within 9000 to -3000.
            if (!IsSliderValueChanging)
            {
                TiltSliderValue = ParseDouble(ptzInfo.Tilt);
                TiltSliderMaxValue = ParseDouble(ptzInfo.MaximumTilt);
                TiltSliderMinValue = ParseDouble(ptzInfo.MinimumTilt);
            }
        }
    }

    /// <summary>
    /// 100ms操作不可にする
    /// </summary>
    private async void DisablePtzfShortTime()
    {
        // Only the field changes, so no PropertyChanged is raised and bindings and the slider
        // command's CanExecute are not re-evaluated.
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
        // Parses as decimal in the current culture, then converts to double. Null, empty or
        // unparsable text gives 0, so "1500" gives 1500.0 and "x" gives 0.
        if (!decimal.TryParse(value, out var d))
        {
            return 0;
        }

        return (double)d;
    }

    #endregion
}
