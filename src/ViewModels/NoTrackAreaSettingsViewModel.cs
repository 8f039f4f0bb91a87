/*
 * Keeps one editor in step with whichever of four no-track areas is selected. The areas live in a
 * Redux store in whole centimetres and are shown in the unit named by the store's display
 * settings. Two store subscriptions drive it: a new area list reloads the selected area, and a new
 * unit recomputes limits, tick step, length caps and field texts. Each edit command parses the
 * text in the current culture, converts it to centimetres and dispatches an update for the
 * selected id. Fields being edited are skipped by refreshes and rewritten from the stored value
 * once editing ends.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static RoleSettingApp.Interactions.UseBehaviorSelector;
using System.Reactive.Linq;
using RoleSettingApp.Properties;
using System;

namespace RoleSettingApp.ViewModels
{
    public class NoTrackAreaSettingsViewModel : BindableBase
    {
        /// <summary>
        /// 通行禁止エリア設定（寸法入力）の小数桁。inch 以外は 2 桁、inch は小数なしの整数表示。
        /// </summary>
        private const int MeterDisplayDecimals = 2; // inch 以外: 小数2桁

        /// <summary>目盛り間隔に用いる 10cm の内部 cm 値。</summary>
        private const int TicksCm = 10;

        /// <summary>
        /// The store is read by GetState and subscribed to in the constructor; all changes to areas
        /// go through Dispatch, never through the fields here.
        /// </summary>
        private readonly IStore<State> _store;
        /// <summary>
        /// Snapshot of the selected area from the latest store update or button selection. It is
        /// null when the list holds no area with the selected id, and then every refresh and snap
        /// method returns without touching the fields.
        /// </summary>
        private NoTrackArea? _latestCurrentArea;
        private List<string> _noTrackAreaButtonLabels;
        /// <summary>
        /// Each command is created on its first get through ??= and then reused, so a binding that
        /// reads the property twice gets the same instance.
        /// </summary>
        private DelegateCommand? _onShapeButtonClicked;
        private DelegateCommand<string>? _onNoTrackAreaButtonClicked;
        private DelegateCommand<string>? _onWidthChanged;
        private DelegateCommand<string>? _onHeightChanged;
        private DelegateCommand<string>? _onHorizontalOffsetChanged;
        private DelegateCommand<string>? _onVerticalOffsetChanged;
        /// <summary>
        /// 0.1 is TicksCm expressed in metres; it stands only until RefreshUnitDependentProperties
        /// recomputes it for the current unit.
        /// </summary>
        private double _ticksValue = 0.1;

        /// <summary>
        /// Filled in the constructor from the area_n resource format with the numbers 1 to 4, so
        /// the label at index i belongs to the area with id i + 1.
        /// </summary>
        public List<string> NoTrackAreaButtonLabels
        {
            get => _noTrackAreaButtonLabels;
            set 
            {
                SetProperty(ref _noTrackAreaButtonLabels, value);
            }
        }

        /// <summary>
        /// One flag per area button, at index id − 1; the first starts selected to agree with
        /// _currentId = 1.
        /// </summary>
        private List<bool> _noTrackAreaSelectList = new()
        {
            true,
            false,
            false,
            false,
        };
        public List<bool> NoTrackAreaSelectList
        {
            get => _noTrackAreaSelectList;
            set => SetProperty(ref _noTrackAreaSelectList, value);
        }

        /// <summary>
        /// Id of the area being edited. The edit and shape commands read it when they run, not when
        /// they are created, so every entry is dispatched for the area selected at that moment.
        /// </summary>
        private int _currentId = 1;
        public int CurrentId
        {
            get => _currentId;
            set => SetProperty(ref _currentId, value);
        }

        private bool _isCheckedUse = true;
        /// <summary>
        /// True only when the selected area's shape is Rectangle; the shape command turns this
        /// state into Rectangle or None.
        /// </summary>
        public bool IsCheckedUse
        {
            get => _isCheckedUse;
            set => SetProperty(ref _isCheckedUse, value);
        }

        private bool _canEditing = true;
        /// <summary>
        /// False only when the selected area's shape is None; any other shape keeps the inputs
        /// editable.
        /// </summary>
        public bool CanEditing
        {
            get => _canEditing;
            set => SetProperty(ref _canEditing, value);
        }

        private string _width = string.Empty;
        /// <summary>
        /// Holds the text in the display unit, not the stored centimetres; it is parsed only when
        /// OnWidthChanged runs, so invalid text can sit here without reaching the store.
        /// </summary>
        public string Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        private string _height = string.Empty;
        public string Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }

        private string _sizeRange = string.Empty;
        /// <summary>
        /// Built from the width bounds only, although the same label serves for the size fields in
        /// general.
        /// </summary>
        public string SizeRange
        {
            get => _sizeRange;
            set => SetProperty(ref _sizeRange, value);
        }

        private string _offsetRange = string.Empty;
        /// <summary>
        /// Built from the horizontal offset bounds only.
        /// </summary>
        public string OffsetRange
        {
            get => _offsetRange;
            set => SetProperty(ref _offsetRange, value);
        }

        private string _horizontalOffset = string.Empty;
        public string HorizontalOffset
        {
            get => _horizontalOffset;
            set => SetProperty(ref _horizontalOffset, value);
        }

        private string _verticalOffset = string.Empty;
        public string VerticalOffset
        {
            get => _verticalOffset;
            set => SetProperty(ref _verticalOffset, value);
        }

        /// <summary>
        /// Starting caps; RefreshUnitDependentProperties replaces both with lengths derived from
        /// the formatted bounds.
        /// </summary>
        private int _widthHeightMaxLength = 5;
        public int WidthHeightMaxLength
        {
            get => _widthHeightMaxLength;
            set => SetProperty(ref _widthHeightMaxLength, value);
        }

        private int _offsetMaxLength = 6;
        public int OffsetMaxLength
        {
            get => _offsetMaxLength;
            set => SetProperty(ref _offsetMaxLength, value);
        }

        public double TicksValue
        {
            get => _ticksValue;
            set => SetProperty(ref _ticksValue, value);
        }

        private DisplayUnit _displayUnit;
        public DisplayUnit DisplayUnit
        {
            get => _displayUnit;
            set
            {
                // SetProperty returns false for an equal value, so a repeated unit does no work.
                // The derived properties are raised first, then limits are recomputed, then every
                // field not being edited is rewritten from stored centimetres with
                // preserveUserInput false; preserving would keep text that still shows a number in
                // the old unit.
                if (!SetProperty(ref _displayUnit, value))
                    return;
                RaisePropertyChanged(nameof(DisplayDecimals));
                RaisePropertyChanged(nameof(SizeInputBehavior));
                RaisePropertyChanged(nameof(OffsetInputBehavior));
                RefreshUnitDependentProperties();
                RefreshCurrentSettingDisplay(preserveUserInput: false);
            }
        }

        /// <summary>
        /// Inch gives 0 decimals; every other unit gives 2, so Meter shows values like 1.25.
        /// </summary>
        public int DisplayDecimals => DisplayUnit != DisplayUnit.Inch ? MeterDisplayDecimals : 0;

        /// <summary>
        /// 幅・高さの入力許可文字。inch 以外 = 小数可（9.99）、inch = 整数のみ。
        /// </summary>
        public UseBehaviorType SizeInputBehavior =>
            DisplayUnit != DisplayUnit.Inch ? UseBehaviorType.Decimal : UseBehaviorType.Numeric;

        /// <summary>
        /// 基準点オフセットの入力許可文字。inch 以外 = 符号付き小数（-9.99）、inch = 符号付き整数（-99）。
        /// </summary>
        public UseBehaviorType OffsetInputBehavior =>
            DisplayUnit != DisplayUnit.Inch ? UseBehaviorType.DecimalWithMinus : UseBehaviorType.NumericalWithMinus;

        /// <summary>
        /// The eight bounds are in the display unit and rounded to DisplayDecimals. The constructor
        /// seeds them from the Meter profile straight into these fields, raising no change events,
        /// and RefreshUnitDependentProperties then sets them through the properties.
        /// </summary>
        private double _widthMinValue;
        public double WidthMinValue
        {
            get => _widthMinValue;
            set => SetProperty(ref _widthMinValue, value);
        }

        private double _widthMaxValue;
        public double WidthMaxValue
        {
            get => _widthMaxValue;
            set => SetProperty(ref _widthMaxValue, value);
        }

        private double _heightMinValue;
        public double HeightMinValue
        {
            get => _heightMinValue;
            set => SetProperty(ref _heightMinValue, value);
        }

        private double _heightMaxValue;
        public double HeightMaxValue
        {
            get => _heightMaxValue;
            set => SetProperty(ref _heightMaxValue, value);
        }

        private double _horizontalOffsetMinValue;
        public double HorizontalOffsetMinValue
        {
            get => _horizontalOffsetMinValue;
            set => SetProperty(ref _horizontalOffsetMinValue, value);
        }

        private double _horizontalOffsetMaxValue;
        public double HorizontalOffsetMaxValue
        {
            get => _horizontalOffsetMaxValue;
            set => SetProperty(ref _horizontalOffsetMaxValue, value);
        }

        private double _verticalOffsetMinValue;
        public double VerticalOffsetMinValue
        {
            get => _verticalOffsetMinValue;
            set => SetProperty(ref _verticalOffsetMinValue, value);
        }

        private double _verticalOffsetMaxValue;
        public double VerticalOffsetMaxValue
        {
            get => _verticalOffsetMaxValue;
            set => SetProperty(ref _verticalOffsetMaxValue, value);
        }
        /// <summary>
        /// Selecting an area takes the button's id as text; the other commands pass the entered
        /// text together with CurrentId.
        /// </summary>
        public DelegateCommand<string> OnNoTrackAreaButtonClicked => _onNoTrackAreaButtonClicked ??= new(UpdateNoTrackAreaId);
        public DelegateCommand OnShapeButtonClicked => _onShapeButtonClicked ??= new( () => ShapeChanged(IsCheckedUse, CurrentId));
        public DelegateCommand<string> OnWidthChanged => _onWidthChanged ??= new(input => ChangeWidth(input, CurrentId));
        public DelegateCommand<string> OnHeightChanged => _onHeightChanged ??= new(input => ChangeHeight(input, CurrentId));
        public DelegateCommand<string> OnHorizontalOffsetChanged => _onHorizontalOffsetChanged ??= new(input => ChangeHorizontalOffset(input, CurrentId));
        public DelegateCommand<string> OnVerticalOffsetChanged => _onVerticalOffsetChanged ??= new(input => ChangeVerticalOffset(input, CurrentId));

        /// <summary>
        /// NumberStyles.Number allows surrounding white space, a leading or trailing sign, a
        /// decimal point and group separators of the current culture, so "-1.5" parses and, in a
        /// culture using commas for groups, "1,000" gives 1000. Null, empty text or a lone sign
        /// fail, and the callers then dispatch nothing.
        /// </summary>
        private static bool TryParseDisplay(string? text, out decimal value) =>
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);

        public NoTrackAreaSettingsViewModel(IStore<State> store)
        {
            // Starting bounds for the Meter profile, written to the backing fields before any
            // subscription exists.
            var meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _widthMinValue = meterProfile.WidthMin;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _widthMaxValue = meterProfile.WidthMax;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _heightMinValue = meterProfile.HeightMin;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _heightMaxValue = meterProfile.HeightMax;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _horizontalOffsetMinValue = meterProfile.HorizontalOffsetMin;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _horizontalOffsetMaxValue = meterProfile.HorizontalOffsetMax;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _verticalOffsetMinValue = meterProfile.VerticalOffsetMin;
            meterProfile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _verticalOffsetMaxValue = meterProfile.VerticalOffsetMax;
            _noTrackAreaButtonLabels = new List<string>
            {
                string.Format(Resources.area_n, 1),
                string.Format(Resources.area_n, 2),
                string.Format(Resources.area_n, 3),
                string.Format(Resources.area_n, 4)
            };
            _store = store;
            // DistinctUntilChanged compares the anonymous object by value, but its only member is
            // a List, which compares by reference. The reload therefore runs when the store holds
            // a different list instance, not when an area inside the same list changes.
            _store.DistinctUntilChanged(state => new { state.CalibrationSettingState.ModNoTrackAreas })
                .Subscribe(state => UpdateNoTrackAreaSettings(state.CalibrationSettingState.ModNoTrackAreas));
            // Each distinct unit goes to the DisplayUnit setter, which recomputes limits and
            // texts.
            _store.DistinctUntilChanged(state => state.McoState.DisplayUnitSettings.DisplayUnit)
                .Subscribe(state => UpdateDisplayUnit(state.McoState.DisplayUnitSettings.DisplayUnit));
            var profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            SizeRange = $"({profile.WidthMin:F2} - {profile.WidthMax:F2})";
            OffsetRange = $"({profile.HorizontalOffsetMin:F2} - {profile.HorizontalOffsetMax:F2})";
            // Recomputes every bound, label, tick and length cap for the current DisplayUnit,
            // replacing the Meter values set above.
            RefreshUnitDependentProperties();
        }

        /// <summary>
        /// Uses CurrentId to pick the area, and preserveUserInput true routes each field through
        /// Utils.PreserveUserInputIfUnchanged with the rounded stored value instead of reformatting
        /// it outright.
        /// </summary>
        private void UpdateNoTrackAreaSettings(List<NoTrackArea> noTrackAreas)
        {
            var currentArea = noTrackAreas.FirstOrDefault(area => area.Id == CurrentId);
            UpdateCurrentSetting(currentArea, preserveUserInput: true);
        }

        private void UpdateDisplayUnit(DisplayUnit unit)
        {
            DisplayUnit = unit;
        }

        /// <summary>
        /// Example: "3" sets CurrentId to 3 and the flags to [false, false, true, false], then
        /// loads area 3 with preserveUserInput false so every field not being edited shows its
        /// stored values. Non-numeric text changes nothing. A number no area has clears the
        /// matching flag pattern and leaves _latestCurrentArea null, so the fields keep their old
        /// text.
        /// </summary>
        private void UpdateNoTrackAreaId(string selectId)
        {
            if (!int.TryParse(selectId, out var id))
                return;
            CurrentId = id;
            NoTrackAreaSelectList = NoTrackAreaSelectList
                .Select((_, index) => index == id - 1)
                .ToList();
            var currentArea = _store.GetState().CalibrationSettingState.ModNoTrackAreas.FirstOrDefault(area => area.Id == id);
            UpdateCurrentSetting(currentArea, preserveUserInput: false);
        }

        /// <summary>
        /// The snapshot is stored even when null; IsCheckedUse and CanEditing change only for a
        /// found area.
        /// </summary>
        private void UpdateCurrentSetting(NoTrackArea? currentArea, bool preserveUserInput)
        {
            _latestCurrentArea = currentArea;
            if (currentArea == null)
                return;
            IsCheckedUse = currentArea.Shape == Shape.Rectangle;
            CanEditing = currentArea.Shape != Shape.None;
            RefreshCurrentSettingDisplay(preserveUserInput);
        }

        /// <summary>
        /// Rounded numeric display value, used as the comparison value when user text is preserved;
        /// CmToDisplayText below gives the formatted text for fields rewritten outright.
        /// </summary>
        private double CmToDisplayDoubleRounded(int cm) =>
            (double)DisplayUnitLength.RoundToDisplayDecimals(
                DisplayUnitLength.CmToDisplayValue(cm, DisplayUnit),
                DisplayDecimals);

        private string CmToDisplayText(int cm) =>
            DisplayUnitLength.Format(
                DisplayUnitLength.CmToDisplayValue(cm, DisplayUnit),
                DisplayDecimals);

        /// <summary>
        /// While a flag is true, RefreshCurrentSettingDisplay leaves that field's text alone, so
        /// store updates caused by the user's own typing do not overwrite what is being typed.
        /// </summary>
        private bool _isWidthEditing = false;
        private bool _isHeightEditing = false;
        private bool _isHorizontalOffsetEditing = false;
        private bool _isVerticalOffsetEditing = false;

        public bool IsWidthEditing
        {
            get => _isWidthEditing;
            set
            {
                // Only an actual change to false snaps the field; a repeated false does nothing.
                if (!SetProperty(ref _isWidthEditing, value))
                    return;
                if (!value)
                    SnapWidthFromInternal();
            }
        }

        public bool IsHeightEditing
        {
            get => _isHeightEditing;
            set
            {
                if (!SetProperty(ref _isHeightEditing, value))
                    return;
                if (!value)
                    SnapHeightFromInternal();
            }
        }
        public bool IsHorizontalOffsetEditing
        {
            get => _isHorizontalOffsetEditing;
            set
            {
                if (!SetProperty(ref _isHorizontalOffsetEditing, value))
                    return;
                if (!value)
                    SnapHorizontalOffsetFromInternal();
            }
        }
        public bool IsVerticalOffsetEditing
        {
            get => _isVerticalOffsetEditing;
            set
            {
                if (!SetProperty(ref _isVerticalOffsetEditing, value))
                    return;
                if (!value)
                    SnapVerticalOffsetFromInternal();
            }
        }

        /// <summary>Lost focus / 入力確定時に最終保存値を再表示して整える（確定表示・UI と内部値を可能な限り一致させる）。</summary>
        private void SnapWidthFromInternal()
        {
            // The text always comes from CmToDisplayText, never through
            // Utils.PreserveUserInputIfUnchanged, so the field ends up in the standard format of
            // the stored centimetres.
            if (_latestCurrentArea == null)
                return;
            Width = CmToDisplayText(_latestCurrentArea.Width);
        }

        private void SnapHeightFromInternal()
        {
            if (_latestCurrentArea == null)
                return;
            Height = CmToDisplayText(_latestCurrentArea.Height);
        }

        private void SnapHorizontalOffsetFromInternal()
        {
            if (_latestCurrentArea == null)
                return;
            HorizontalOffset = CmToDisplayText(_latestCurrentArea.HorizontalOffset);
        }

        private void SnapVerticalOffsetFromInternal()
        {
            if (_latestCurrentArea == null)
                return;
            VerticalOffset = CmToDisplayText(_latestCurrentArea.VerticalOffset);
        }

        private void RefreshCurrentSettingDisplay(bool preserveUserInput)
        {
            if (_latestCurrentArea == null)
                return;

            // Both branches skip fields being edited; this one compares each field with the
            // rounded stored value, the other reformats each field from centimetres.
            if (preserveUserInput)
            {
                if (!_isWidthEditing)
                    Width = Utils.PreserveUserInputIfUnchanged(
                        Width, CmToDisplayDoubleRounded(_latestCurrentArea.Width));
                if (!_isHeightEditing)
                    Height = Utils.PreserveUserInputIfUnchanged(
                        Height, CmToDisplayDoubleRounded(_latestCurrentArea.Height));
                if (!_isHorizontalOffsetEditing)
                    HorizontalOffset = Utils.PreserveUserInputIfUnchanged(
                        HorizontalOffset, CmToDisplayDoubleRounded(_latestCurrentArea.HorizontalOffset));
                if (!_isVerticalOffsetEditing)
                    VerticalOffset = Utils.PreserveUserInputIfUnchanged(
                        VerticalOffset, CmToDisplayDoubleRounded(_latestCurrentArea.VerticalOffset));
                return;
            }

            if (!_isWidthEditing)
                Width = CmToDisplayText(_latestCurrentArea.Width);
            if (!_isHeightEditing)
                Height = CmToDisplayText(_latestCurrentArea.Height);
            if (!_isHorizontalOffsetEditing)
                HorizontalOffset = CmToDisplayText(_latestCurrentArea.HorizontalOffset);
            if (!_isVerticalOffsetEditing)
                VerticalOffset = CmToDisplayText(_latestCurrentArea.VerticalOffset);
        }

        /// <summary>
        /// Checked gives Rectangle and unchecked gives None. Only the shape is dispatched;
        /// IsCheckedUse and CanEditing follow once the store's new list reaches
        /// UpdateNoTrackAreaSettings.
        /// </summary>
        private void ShapeChanged(bool isUse, int id)
        {
            var shape = isUse ? Shape.Rectangle : Shape.None;
            _store.Dispatch(new NoTrackAreaShapeUpdateAction { Id = id, Shape = shape });
        }

        private void RefreshUnitDependentProperties()
        {
            // Profile values are turned into whole centimetres first and only then into the
            // display unit and rounded, so the limits shown are those of values the store can hold
            // in centimetres.
            var profile = CalibrationParameterResolver.Resolve(DisplayUnit);
            var widthMinCm = DisplayUnitLength.MetersToCmInt(profile.WidthMin);
            var widthMaxCm = DisplayUnitLength.MetersToCmInt(profile.WidthMax);
            var heightMinCm = DisplayUnitLength.MetersToCmInt(profile.HeightMin);
            var heightMaxCm = DisplayUnitLength.MetersToCmInt(profile.HeightMax);
            var offsetHMinCm = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMin);
            var offsetHMaxCm = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMax);
            var offsetVMinCm = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMin);
            var offsetVMaxCm = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMax);

            var wMin = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(widthMinCm, DisplayUnit), DisplayDecimals);
            var wMax = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(widthMaxCm, DisplayUnit), DisplayDecimals);
            var hMin = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(heightMinCm, DisplayUnit), DisplayDecimals);
            var hMax = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(heightMaxCm, DisplayUnit), DisplayDecimals);
            var hoMin = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(offsetHMinCm, DisplayUnit), DisplayDecimals);
            var hoMax = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(offsetHMaxCm, DisplayUnit), DisplayDecimals);
            var voMin = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(offsetVMinCm, DisplayUnit), DisplayDecimals);
            var voMax = DisplayUnitLength.RoundToDisplayDecimals(DisplayUnitLength.CmToDisplayValue(offsetVMaxCm, DisplayUnit), DisplayDecimals);

            WidthMinValue = (double)wMin;
            WidthMaxValue = (double)wMax;
            HeightMinValue = (double)hMin;
            HeightMaxValue = (double)hMax;
            HorizontalOffsetMinValue = (double)hoMin;
            HorizontalOffsetMaxValue = (double)hoMax;
            VerticalOffsetMinValue = (double)voMin;
            VerticalOffsetMaxValue = (double)voMax;
            SizeRange = $"({DisplayUnitLength.Format(wMin, DisplayDecimals)} - {DisplayUnitLength.Format(wMax, DisplayDecimals)})";
            OffsetRange = $"({DisplayUnitLength.Format(hoMin, DisplayDecimals)} - {DisplayUnitLength.Format(hoMax, DisplayDecimals)})";
            // TicksCm in the display unit, not rounded to DisplayDecimals.
            TicksValue = (double)DisplayUnitLength.CmToDisplayValue(TicksCm, DisplayUnit);

            // The width-height cap is the character count of the formatted width maximum; the
            // height maximum is not consulted.
            var sizeCap = DisplayUnitLength.Format(wMax, DisplayDecimals);
            WidthHeightMaxLength = sizeCap.Length;
            var offAbs = DisplayUnitLength.Format(
                (decimal)Math.Max(Math.Abs((double)hoMin), Math.Abs((double)hoMax)),
                DisplayDecimals);
            // The larger absolute horizontal offset bound is formatted and one character added for
            // a minus sign; for example, formatted text "9.99" gives a cap of 5.
            OffsetMaxLength = offAbs.Length + 1;
        }

        /// <summary>
        /// 保存済みの長方形エリアを、現在の表示単位のプロファイル範囲内へ丸める。
        /// </summary>
        private void ClampAllActiveAreasByActiveProfile()
        {
            // Reads the current store state and converts every profile bound to whole centimetres,
            // as the stored areas use.
            var noTrackAreas = _store.GetState().CalibrationSettingState.ModNoTrackAreas;
            var profile = CalibrationParameterResolver.Resolve(DisplayUnit);
            var widthMin = DisplayUnitLength.MetersToCmInt(profile.WidthMin);
            var widthMax = DisplayUnitLength.MetersToCmInt(profile.WidthMax);
            var heightMin = DisplayUnitLength.MetersToCmInt(profile.HeightMin);
            var heightMax = DisplayUnitLength.MetersToCmInt(profile.HeightMax);
            var hoMin = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMin);
            var hoMax = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMax);
            var voMin = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMin);
            var voMax = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMax);

            // Only Rectangle areas are clamped; None areas keep their stored values. Math.Clamp
            // throws ArgumentException when a minimum exceeds its maximum, so each profile pair
            // must keep min ≤ max.
            foreach (var area in noTrackAreas.Where(a => a.Shape == Shape.Rectangle))
            {
                var id = area.Id;
                var w = Math.Clamp(area.Width, widthMin, widthMax);
                var h = Math.Clamp(area.Height, heightMin, heightMax);
                var hx = Math.Clamp(area.HorizontalOffset, hoMin, hoMax);
                var vy = Math.Clamp(area.VerticalOffset, voMin, voMax);
                // A value is dispatched only when clamping changed it, and each is a separate
                // dispatch, so one area can cause up to four store updates and four runs of the
                // subscriptions.
                if (w != area.Width)
                    _store.Dispatch(new NoTrackAreaWidthUpdateAction { Id = id, Width = w });
                if (h != area.Height)
                    _store.Dispatch(new NoTrackAreaHeightUpdateAction { Id = id, Height = h });
                if (hx != area.HorizontalOffset)
                    _store.Dispatch(new NoTrackAreaHorizontalOffsetUpdateAction
                    {
                        Id = id,
                        HorizontalOffset = hx,
                    });
                if (vy != area.VerticalOffset)
                    _store.Dispatch(new NoTrackAreaVerticalOffsetUpdateAction
                    {
                        Id = id,
                        VerticalOffset = vy,
                    });
            }
        }

        private void ChangeWidth(string value, int id)
        {
            // No range check is made here; the parsed number is converted and dispatched as is.
            if (!TryParseDisplay(value, out var d))
                return;
            _store.Dispatch(new NoTrackAreaWidthUpdateAction
            {
                Id = id,
                Width = DisplayUnitLength.DisplayValueToCm(d, DisplayUnit),
            });
        }

        private void ChangeHeight(string value, int id)
        {
            if (!TryParseDisplay(value, out var d))
                return;
            // Same path as ChangeWidth: failed parsing dispatches nothing, and the id is the
            // CurrentId read when the command ran.
            _store.Dispatch(new NoTrackAreaHeightUpdateAction
            {
                Id = id,
                Height = DisplayUnitLength.DisplayValueToCm(d, DisplayUnit),
            });
        }

        private void ChangeHorizontalOffset(string value, int id)
        {
            if (!TryParseDisplay(value, out var d))
                return;
            // The sign accepted by TryParseDisplay lets negative offsets through, which width and
            // height also accept at this step.
            _store.Dispatch(new NoTrackAreaHorizontalOffsetUpdateAction
            {
                Id = id,
                HorizontalOffset = DisplayUnitLength.DisplayValueToCm(d, DisplayUnit),
            });
        }

        private void ChangeVerticalOffset(string value, int id)
        {
            if (!TryParseDisplay(value, out var d))
                return;
            // Converted with the unit current at the time of the command, so text typed before a
            // unit change is read in the new unit.
            _store.Dispatch(new NoTrackAreaVerticalOffsetUpdateAction
            {
                Id = id,
                VerticalOffset = DisplayUnitLength.DisplayValueToCm(d, DisplayUnit),
            });
        }
    }
}
