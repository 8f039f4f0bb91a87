/*
 * Mirrors two store values, the baseline distance in whole centimetres and the floor marker id,
 * into bindable text and selection state, and dispatches update actions when the operator edits
 * them. Distance changes from the store go through UpdateBaselineSetting, which converts
 * centimetres into the current display unit. The commands parse the operator's text back to
 * centimetres and dispatch it, so the displayed text is rebuilt from the store's value rather than
 * kept as typed. A change of display unit clamps the stored distance to that unit's profile range,
 * recomputes the slider bounds, range text and input length, then shows the last known centimetre
 * value again. An explicit Dispose or the dialog-closed event releases the event subscription and
 * every store subscription.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using RoleSettingApp.Common;
using static RoleSettingApp.Interactions.UseBehaviorSelector;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// 基準値設定ダイアログのビューモデル
/// </summary>
public class BaselineSettingViewModel : BindableBase, IDisposable
{
    /// <summary>
    /// メーターモード時の表示小数桁数。
    /// </summary>
    private const int MeterDisplayDecimals = 2;

    private readonly IStore<State> _store;
    private readonly IEventAggregator _eventAggregator;
    private readonly SubscriptionToken _token;
    private bool _disposed;
    public BaselineSettingViewModel(IStore<State> store, IEventAggregator? eventAggregator = null)
    {
        _store = store;
        // With no aggregator passed in, a private one is created that no other code can publish
        // on, so only an explicit Dispose call releases the subscriptions.
        _eventAggregator = eventAggregator ?? new EventAggregator();

        // イベント購読
        _token = _eventAggregator
            .GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>()
            .Subscribe(OnDialogClosed);

        // Anonymous types compare by value, so DistinctUntilChanged passes only real changes of
        // BaselineDistance and ignores changes elsewhere in the state.
        var baselineDistanceChanges = _store
            .Select(state => new
            {
                // 基準値を保持
                BaselineDistance = state.CalibrationSettingState.Calibration.BaselineDistance
            })
            .DistinctUntilChanged();
        var baselineDistanceSubscription = baselineDistanceChanges
            .Subscribe(state => UpdateBaselineSetting(state.BaselineDistance));
        // _disposables is declared further down, but field initializers run before the constructor
        // body, so it is already constructed here.
        _disposables.Add(baselineDistanceSubscription);

        var floorMarkerIdChanges = _store
            .Select(state => new
            {
                // フロアマーカーIDを保持
                FloorMarkerId = state.CalibrationSettingState.Calibration.FloorMarkerId,
            })
            .DistinctUntilChanged();
        var floorMarkerIdSubscription = floorMarkerIdChanges
            .Subscribe(state => UpdateFloorMarkerId(state.FloorMarkerId));
        _disposables.Add(floorMarkerIdSubscription);

        // 初期表示はメーター単位の範囲
        var initProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
        DistanceRange = $"({initProfile.LandmarkDistanceMin:F2} - {initProfile.LandmarkDistanceMax:F2})";
        var displayUnitSubscription = _store
            .Select(state => state.McoState.DisplayUnitSettings.DisplayUnit)
            .DistinctUntilChanged()
            .Subscribe(unit => DisplayUnit = unit);
        _disposables.Add(displayUnitSubscription);
        // Called directly because the setter returns early when the store's unit equals the
        // field's starting value, and the slider bounds would otherwise never be computed.
        RefreshUnitDependentProperties();
    }

    /// <summary>
    /// 距離値
    /// </summary>
    private string _distance = string.Empty;
    public string Distance
    {
        get => _distance;
        set => SetProperty(ref _distance, value);
    }

    /// <summary>
    /// 距離値の範囲表示
    /// </summary>
    private string _distanceRange = string.Empty;
    public string DistanceRange
    {
        get => _distanceRange;
        set => SetProperty(ref _distanceRange, value);
    }

    /// <summary>
    /// 距離値の最大文字数
    /// </summary>
    private int _distanceMaxLength = 4;
    public int DistanceMaxLength
    {
        get => _distanceMaxLength;
        set => SetProperty(ref _distanceMaxLength, value);
    }

    /// <summary>
    /// FloorマーカーID
    /// </summary>
    private int _floorMarkerId = 1;
    public int FloorMarkerId
    {
        get => _floorMarkerId;
        set => SetProperty(ref _floorMarkerId, value);
    }

    /// <summary>
    /// FloorマーカーIDリスト
    /// </summary>
    private List<bool> _floorMarkerSelectList = [true, false, false, false, false];
    public List<bool> FloorMarkerSelectList
    {
        get => _floorMarkerSelectList;
        set => SetProperty(ref _floorMarkerSelectList, value);
    }
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// 現在の表示・入力単位。
    /// </summary>
    private DisplayUnit _displayUnit;
    public DisplayUnit DisplayUnit
    {
        get => _displayUnit;
        set
        {
            // SetProperty returns false when the value is unchanged, so a repeated emission of the
            // same unit neither clamps nor dispatches.
            if (!SetProperty(ref _displayUnit, value))
            {
                return;
            }

            // Both properties are computed from DisplayUnit and have no setter of their own, so
            // the view is told about them by hand.
            RaisePropertyChanged(nameof(DisplayDecimals));
            RaisePropertyChanged(nameof(DistanceInputBehavior));

            // 単位変更で有効域外になった基準値は近端へ丸める
            ClampBaselineByActiveProfile();

            // 範囲/桁数を現単位で再計算する
            RefreshUnitDependentProperties();

            // Store値を現単位で再表示
            UpdateBaselineSetting(_latestBaselineCm);
        }
    }

    /// <summary>
    /// 距離入力の小数桁数(メーターは2桁、インチは0桁)
    /// </summary>
    public int DisplayDecimals => DisplayUnit == DisplayUnit.Inch ? 0 : MeterDisplayDecimals;

    /// <summary>
    /// 距離入力欄の許可文字(インチは整数のみ)
    /// </summary>
    public UseBehaviorType DistanceInputBehavior =>
        DisplayUnit == DisplayUnit.Inch ? UseBehaviorType.Numeric : UseBehaviorType.Decimal;

    /// <summary>
    /// 距離スライダー値の最小値(現単位の下限)
    /// </summary>
    private double _distanceMinValue;
    public double DistanceMinValue
    {
        get => _distanceMinValue;
        set => SetProperty(ref _distanceMinValue, value);
    }

    /// <summary>
    /// 距離スライダー値の最大値(現単位の上限)
    /// </summary>
    private double _distanceMaxValue;
    public double DistanceMaxValue
    {
        get => _distanceMaxValue;
        set => SetProperty(ref _distanceMaxValue, value);
    }

    /// <summary>
    /// 距離入力欄をユーザーが編集中かどうか
    /// </summary>
    private bool _isDistanceEditing;
    public bool IsDistanceEditing
    {
        get => _isDistanceEditing;
        set => SetProperty(ref _isDistanceEditing, value);
    }

    /// <summary>
    /// 距離入力値変更コマンド
    /// </summary>
    private DelegateCommand<string>? _onDistanceChanged;
    public DelegateCommand<string> OnDistanceChanged =>
        _onDistanceChanged ??= new(input =>
        {
            ChangeDistance(input);
        });

    /// <summary>
    /// FloorマーカーIDが変更されたときのコマンド
    /// </summary>
    private DelegateCommand<string>? _onFloorMarkerId;
    public DelegateCommand<string> OnFloorMarkerIdChanged =>
        _onFloorMarkerId ??= new(ChangeFloorMarkerId);
    /// <summary>
    /// 最新のstore上のBaselineDistance(cm)。
    /// 単位トグル時はこの値を保持し、現行単位で再表示する。
    /// </summary>
    private int _latestBaselineCm;

    /// <summary>
    /// イベント購読とサブスクリプションを解放する
    /// </summary>
    public void Dispose()
    {
        // Guards against a second run, because the close event and an explicit Dispose call can
        // both arrive.
        if (_disposed) return;

        _eventAggregator.GetEvent<PubSubEvent<CameraMeasurementDialogEvent>>().Unsubscribe(_token);
        _disposables.Dispose();
        _disposed = true;
    }

    /// <summary>
    /// ダイアログ破棄イベントを受け取ったときにDispose
    /// </summary>
    private void OnDialogClosed(CameraMeasurementDialogEvent e)
    {
        Dispose();
    }
    /// <summary>
    /// Storeの基準値をもとに表示値を更新
    /// </summary>
    /// <param name="baselineCm">storeの距離値 (cm)</param>
    private void UpdateBaselineSetting(int baselineCm)
    {
        _latestBaselineCm = baselineCm;
        // _latestBaselineCm is still recorded before this return, so a later unit switch uses the
        // newest store value even though the text being typed is left alone.
        if (IsDistanceEditing) return; // ユーザー入力中は書き戻さない
        decimal displayValue = DisplayUnitLength.CmToDisplayValue(baselineCm, DisplayUnit);
        Distance = DisplayUnitLength.Format(displayValue, DisplayDecimals);
    }
    /// <summary>
    /// 距離値変更のコマンド実行
    /// </summary>
    private void ChangeDistance(string value)
    {
        // Text that does not parse is ignored and nothing is dispatched; the store's next
        // emission, not this method, rewrites the displayed text.
        if (!decimal.TryParse(value, out var displayValue)) return;

        // 現単位の入力値をcmへ換算
        int positionCm = DisplayUnitLength.DisplayValueToCm(displayValue, DisplayUnit);

        _store.Dispatch(new BaselineDistanceUpdateAction
        {
            Distance = positionCm
        });
    }
    /// <summary>
    /// StoreのフロアマーカーIDをもとに選択状態を更新
    /// </summary>
    private void UpdateFloorMarkerId(int id)
    {
        FloorMarkerId = id;

        // Ids below 2 map to index 0, and larger ids map to id - 1. For example, id 2 selects
        // index 1 and id 5 selects index 4, while an id above 5 leaves every entry false.
        int selectListIndex = id < 2 ? 0 : id - 1;
        // A new list is built so that SetProperty sees a different reference and raises a change;
        // changing entries in place would not notify the view.
        FloorMarkerSelectList = [.. FloorMarkerSelectList.Select((_, index) => index == selectListIndex)];
    }
    /// <summary>
    /// フロアマーカーID変更のコマンド実行
    /// </summary>
    private void ChangeFloorMarkerId(string value)
    {
        if(int.TryParse(value, out var id))
        {
            _store.Dispatch(new FloorMarkerIdUpdateAction { FloorMarkerId = id });
            // The selection is updated at once from the parsed id, using index id - 1, without
            // waiting for the store to emit.
            FloorMarkerSelectList = [.. FloorMarkerSelectList.Select((_, index) => index == id - 1)];
        }
    }
    /// <summary>
    /// 単位依存の表示プロパティ(スライダー範囲/範囲文言/最大文字数)を現単位の解決域から再計算する。
    /// </summary>
    private void RefreshUnitDependentProperties()
    {
        var profile = CalibrationParameterResolver.Resolve(DisplayUnit);
        // Bounds go through whole centimetres first, so they match the integer values that
        // ClampBaselineByActiveProfile compares against.
        int minCm = DisplayUnitLength.MetersToCmInt(profile.LandmarkDistanceMin);
        int maxCm = DisplayUnitLength.MetersToCmInt(profile.LandmarkDistanceMax);
        decimal minDisplay = DisplayUnitLength.RoundToDisplayDecimals(
            DisplayUnitLength.CmToDisplayValue(minCm, DisplayUnit), DisplayDecimals);
        decimal maxDisplay = DisplayUnitLength.RoundToDisplayDecimals(
            DisplayUnitLength.CmToDisplayValue(maxCm, DisplayUnit), DisplayDecimals);
        DistanceMinValue = (double)minDisplay;
        DistanceMaxValue = (double)maxDisplay;
        DistanceRange = $"({DisplayUnitLength.Format(minDisplay, DisplayDecimals)} - {DisplayUnitLength.Format(maxDisplay, DisplayDecimals)})";
        // The input length follows the width of the formatted maximum; if the maximum is shown as
        // "10.00", the field accepts 5 characters.
        DistanceMaxLength = DisplayUnitLength.Format(maxDisplay, DisplayDecimals).Length;
    }

    /// <summary>
    /// 現単位の有効域に基準値を寄せる。
    /// 境界はLandmarkDistanceMin/Maxの整数cm(MetersToCmInt)で、域内なら何も送らない。
    /// </summary>
    private void ClampBaselineByActiveProfile()
    {
        var profile = CalibrationParameterResolver.Resolve(DisplayUnit);
        int minCm = DisplayUnitLength.MetersToCmInt(profile.LandmarkDistanceMin);
        int maxCm = DisplayUnitLength.MetersToCmInt(profile.LandmarkDistanceMax);
        // For example, with bounds of 50 to 300 cm a stored 320 dispatches 300, while a stored 120
        // leaves the method with no dispatch.
        int clampedCm = Math.Clamp(_latestBaselineCm, minCm, maxCm);
        if (clampedCm == _latestBaselineCm)
        {
            return;
        }
        _store.Dispatch(new BaselineDistanceUpdateAction { Distance = clampedCm });
    }
}
