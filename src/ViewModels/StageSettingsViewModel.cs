/*
 * Keeps four stage dimensions in sync between a shared Redux store, which holds integer
 * centimetres, and text fields shown in the user's chosen unit. Store changes arrive through two
 * subscriptions set up in the constructor. Stage changes rewrite the text of fields that are not
 * being edited. Unit changes recompute the ranges, tick spacing and field lengths, then rewrite
 * the text in the new unit. The change commands parse the typed text, convert it back to
 * centimetres and dispatch one update action per dimension. Each field's editing flag keeps store
 * echoes from overwriting typing, and clearing the flag snaps the text back to the stored value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using static RoleSettingApp.Interactions.UseBehaviorSelector;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ステージ設定ViewModel
    /// </summary>
    public class StageSettingsViewModel : BindableBase
    {
        /// <summary>更新時の表示用入力欄の小数点以下の桁数（cm・m 共通の UI 方針）</summary>
        private const int MeterDisplayDecimals = 2;

        /// <summary>メモリ1つ分 [cm]。m / cm 共通で 0.1 m 相当のため固定（インチ単位も同一 cm 刻みの解釈）</summary>
        private const int TicksCm = 10;

        /// <summary>
        /// The state store: read only through the constructor's subscriptions and written only
        /// through Dispatch.
        /// </summary>
        private readonly IStore<State> _store;
        /// <summary>
        /// The last stage received from the store, in centimetres. It stays null until the first
        /// stage emission, and every method that reads it does nothing while it is null.
        /// </summary>
        private Stage? _latestStage;

        /// <summary>
        /// Slider or spinner step in the current display unit. RefreshUnitDependentProperties
        /// recomputes it from TicksCm.
        /// </summary>
        private double _ticksValue = 0.1;
        public double TicksValue
        {
            get => _ticksValue;
            set => SetProperty(ref _ticksValue, value);
        }

        /// <summary>
        /// Text of the width input in the display unit; Height and the two offset texts below
        /// follow the same pattern.
        /// </summary>
        private string _width = string.Empty;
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

        /// <summary>
        /// Range label for both width and height, built only from the width bounds.
        /// </summary>
        private string _sizeRange = string.Empty;
        public string SizeRange
        {
            get => _sizeRange;
            set => SetProperty(ref _sizeRange, value);
        }

        /// <summary>
        /// Range label for both offsets, built only from the horizontal offset bounds.
        /// </summary>
        private string _offsetRange = string.Empty;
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
        /// Maximum characters for the width and height inputs. RefreshUnitDependentProperties
        /// recomputes it from the formatted width maximum.
        /// </summary>
        private int _widthHeightMaxLength = 5;
        public int WidthHeightMaxLength
        {
            get => _widthHeightMaxLength;
            set => SetProperty(ref _widthHeightMaxLength, value);
        }

        /// <summary>
        /// Maximum characters for the offset inputs, including one extra for a minus sign.
        /// </summary>
        private int _offsetMaxLength = 6;
        public int OffsetMaxLength
        {
            get => _offsetMaxLength;
            set => SetProperty(ref _offsetMaxLength, value);
        }

        private DisplayUnit _displayUnit;
        /// <summary>UI表示単位（m / cm / inch）。編集・範囲はルートステートの <c>DisplayUnitSettings</c> と <see cref="CalibrationParameterResolver"/> で一括解決する。</summary>
        public DisplayUnit DisplayUnit
        {
            get => _displayUnit;
            set
            {
                // SetProperty returns false when the unit is unchanged, so an unchanged unit
                // triggers no recalculation and no text rewrite.
                if (!SetProperty(ref _displayUnit, value))
                {
                    return;
                }

                // These getters derive from DisplayUnit and have no backing fields, so their
                // change notifications must be raised by hand.
                RaisePropertyChanged(nameof(DisplayDecimals));
                RaisePropertyChanged(nameof(SizeInputBehavior));
                RaisePropertyChanged(nameof(OffsetInputBehavior));
                // Ranges are refreshed before the texts. preserveUserInput is false because the
                // old text is in the previous unit and must be replaced, not compared.
                RefreshUnitDependentProperties();
                RefreshStageDisplay(preserveUserInput: false);
            }
        }

        /// <summary>
        /// Decimal places used for rounding and formatting: 0 for inches and 2 for every other
        /// unit.
        /// </summary>
        public int DisplayDecimals
        {
            get
            {
                return DisplayUnit switch
                {
                    DisplayUnit.Inch => 0,
                    _ => MeterDisplayDecimals,
                };
            }
        }

        /// <summary>
        /// Input rule for width and height: whole numbers only in inches, decimals otherwise.
        /// </summary>
        public UseBehaviorType SizeInputBehavior
        {
            get
            {
                return DisplayUnit switch
                {
                    DisplayUnit.Inch => UseBehaviorType.Numeric,
                    _ => UseBehaviorType.Decimal,
                };
            }
        }

        /// <summary>
        /// Same split as SizeInputBehavior, but allowing a leading minus because offsets can be
        /// negative.
        /// </summary>
        public UseBehaviorType OffsetInputBehavior
        {
            get
            {
                return DisplayUnit switch
                {
                    DisplayUnit.Inch => UseBehaviorType.NumericalWithMinus,
                    _ => UseBehaviorType.DecimalWithMinus,
                };
            }
        }

        /// <summary>
        /// Input bounds in the display unit, rounded to DisplayDecimals. The constructor sets them
        /// from the metre profile, and RefreshUnitDependentProperties sets them for the current
        /// unit.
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
        /// Each command is created on first access. Its parameter is the raw text from the field,
        /// handled by the matching Change method.
        /// </summary>
        private DelegateCommand<string> _onWidthChanged;
        public DelegateCommand<string> OnWidthChanged => _onWidthChanged ??= new DelegateCommand<string>(ChangeWidth);

        private DelegateCommand<string> _onHeightChanged;
        public DelegateCommand<string> OnHeightChanged => _onHeightChanged ??= new DelegateCommand<string>(ChangeHeight);

        private DelegateCommand<string> _onHorizontalOffsetChanged;
        public DelegateCommand<string> OnHorizontalOffsetChanged => _onHorizontalOffsetChanged ??= new DelegateCommand<string>(ChangeHorizontalOffset);

        private DelegateCommand<string> _onVerticalOffsetChanged;
        public DelegateCommand<string> OnVerticalOffsetChanged => _onVerticalOffsetChanged ??= new DelegateCommand<string>(ChangeVerticalOffset);

        private bool _isWidthEditing;
        public bool IsWidthEditing
        {
            get => _isWidthEditing;
            set
            {
                // Returns early if the flag did not change, so snapping happens only on a
                // true-to-false transition.
                if (!SetProperty(ref _isWidthEditing, value))
                {
                    return;
                }

                // Leaving edit mode replaces whatever was typed with the formatted stored value.
                // Text the store rejected or rounded therefore shows what is actually held.
                if (!value)
                {
                    SnapWidthFromInternal();
                }
            }
        }

        private bool _isHeightEditing;
        public bool IsHeightEditing
        {
            get => _isHeightEditing;
            set
            {
                if (!SetProperty(ref _isHeightEditing, value))
                {
                    return;
                }

                if (!value)
                {
                    SnapHeightFromInternal();
                }
            }
        }

        private bool _isHorizontalOffsetEditing;
        public bool IsHorizontalOffsetEditing
        {
            get => _isHorizontalOffsetEditing;
            set
            {
                if (!SetProperty(ref _isHorizontalOffsetEditing, value))
                {
                    return;
                }

                if (!value)
                {
                    SnapHorizontalOffsetFromInternal();
                }
            }
        }

        private bool _isVerticalOffsetEditing;
        public bool IsVerticalOffsetEditing
        {
            get => _isVerticalOffsetEditing;
            set
            {
                if (!SetProperty(ref _isVerticalOffsetEditing, value))
                {
                    return;
                }

                if (!value)
                {
                    SnapVerticalOffsetFromInternal();
                }
            }
        }

        public StageSettingsViewModel(IStore<State> store)
        {
            _store = store;
            // Seeds the bound fields directly from the metre profile's values, without going
            // through the centimetre round trip or raising change notifications.
            CalibrationParameterProfile profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _widthMinValue = profile.WidthMin;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _widthMaxValue = profile.WidthMax;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _heightMinValue = profile.HeightMin;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _heightMaxValue = profile.HeightMax;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _horizontalOffsetMinValue = profile.HorizontalOffsetMin;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _horizontalOffsetMaxValue = profile.HorizontalOffsetMax;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _verticalOffsetMinValue = profile.VerticalOffsetMin;
            profile = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            _verticalOffsetMaxValue = profile.VerticalOffsetMax;

            // Anonymous types compare by value, so this fires only when one of the four stage
            // numbers changes, not on every store update.
            _store.DistinctUntilChanged(state => new
            {
                state.CalibrationSettingState.ModStage.Width,
                state.CalibrationSettingState.ModStage.Height,
                state.CalibrationSettingState.ModStage.HorizontalOffset,
                state.CalibrationSettingState.ModStage.VerticalOffset,
            })
            .Subscribe(state => UpdateStageSettings(state.CalibrationSettingState.ModStage));

            // Routed through the DisplayUnit setter, so a repeated unit does nothing.
            _store.DistinctUntilChanged(state => state.McoState.DisplayUnitSettings.DisplayUnit)
                .Subscribe(state => UpdateDisplayUnit(state.McoState.DisplayUnitSettings.DisplayUnit));

            // Writes provisional range labels with two decimals from the metre profile.
            // RefreshUnitDependentProperties then overwrites them and all other unit-dependent
            // values for the current DisplayUnit.
            CalibrationParameterProfile onInit = CalibrationParameterResolver.Resolve(DisplayUnit.Meter);
            SizeRange = $"({onInit.WidthMin:F2} - {onInit.WidthMax:F2})";
            OffsetRange = $"({onInit.HorizontalOffsetMin:F2} - {onInit.HorizontalOffsetMax:F2})";
            RefreshUnitDependentProperties();
        }

        /// <summary>
        /// Uses the current culture, so the decimal separator follows the user's locale.
        /// NumberStyles.Number accepts surrounding whitespace, a leading or trailing sign, a
        /// decimal point and group separators.
        /// </summary>
        private static bool TryParseDisplay(string text, out decimal value) =>
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);

        /// <summary>
        /// Stores the stage for later snaps and refreshes. For each field not being edited, the
        /// current text and the rounded display value are passed to
        /// Utils.PreserveUserInputIfUnchanged, and its result becomes the text.
        /// </summary>
        private void UpdateStageSettings(Stage stage)
        {
            _latestStage = stage;
            // A field being edited is skipped, so the store echo of the user's own dispatch does
            // not rewrite the text under the cursor.
            if (!_isWidthEditing)
            {
                Width = Utils.PreserveUserInputIfUnchanged(Width, CmToDisplayDoubleRounded(stage.Width));
            }

            if (!_isHeightEditing)
            {
                Height = Utils.PreserveUserInputIfUnchanged(Height, CmToDisplayDoubleRounded(stage.Height));
            }

            if (!_isHorizontalOffsetEditing)
            {
                HorizontalOffset =
                    Utils.PreserveUserInputIfUnchanged(HorizontalOffset, CmToDisplayDoubleRounded(stage.HorizontalOffset));
            }

            if (!_isVerticalOffsetEditing)
            {
                VerticalOffset = Utils.PreserveUserInputIfUnchanged(VerticalOffset, CmToDisplayDoubleRounded(stage.VerticalOffset));
            }
        }

        private void UpdateDisplayUnit(DisplayUnit unit)
        {
            DisplayUnit = unit;
        }

        // --- 入力欄・ラベル用（内部 cm を DisplayUnit へ変換し単位ごとの小数桁で四捨五入）---
        private double CmToDisplayDoubleRounded(int cm) =>
            (double)DisplayUnitLength.RoundToDisplayDecimals(
                DisplayUnitLength.CmToDisplayValue(cm, DisplayUnit), DisplayDecimals);

        /// <summary>
        /// Unlike CmToDisplayDoubleRounded, which yields a rounded number for comparison, this
        /// gives the formatted string with DisplayDecimals digits that is written straight into a
        /// field.
        /// </summary>
        private string CmToDisplayText(int cm) =>
            DisplayUnitLength.Format(
                DisplayUnitLength.CmToDisplayValue(cm, DisplayUnit), DisplayDecimals);

        /// <summary>
        /// Called when width editing ends; the Height and offset versions below mirror it for their
        /// own fields.
        /// </summary>
        private void SnapWidthFromInternal()
        {
            if (_latestStage is null)
            {
                return;
            }

            Width = CmToDisplayText(_latestStage.Width);
        }

        private void SnapHeightFromInternal()
        {
            if (_latestStage is null)
            {
                return;
            }

            Height = CmToDisplayText(_latestStage.Height);
        }

        private void SnapHorizontalOffsetFromInternal()
        {
            if (_latestStage is null)
            {
                return;
            }

            HorizontalOffset = CmToDisplayText(_latestStage.HorizontalOffset);
        }

        private void SnapVerticalOffsetFromInternal()
        {
            if (_latestStage is null)
            {
                return;
            }

            VerticalOffset = CmToDisplayText(_latestStage.VerticalOffset);
        }

        /// <summary>
        /// Rewrites every field not being edited from _latestStage, either through the preserve
        /// helper or unconditionally.
        /// </summary>
        private void RefreshStageDisplay(bool preserveUserInput)
        {
            if (_latestStage is null)
            {
                return;
            }

            // This branch follows the same per-field logic as UpdateStageSettings, then returns.
            if (preserveUserInput)
            {
                if (!_isWidthEditing)
                {
                    Width = Utils.PreserveUserInputIfUnchanged(Width, CmToDisplayDoubleRounded(_latestStage.Width));
                }

                if (!_isHeightEditing)
                {
                    Height = Utils.PreserveUserInputIfUnchanged(Height, CmToDisplayDoubleRounded(_latestStage.Height));
                }

                if (!_isHorizontalOffsetEditing)
                {
                    HorizontalOffset =
                        Utils.PreserveUserInputIfUnchanged(
                            HorizontalOffset,
                            CmToDisplayDoubleRounded(_latestStage.HorizontalOffset));
                }

                if (!_isVerticalOffsetEditing)
                {
                    VerticalOffset =
                        Utils.PreserveUserInputIfUnchanged(VerticalOffset, CmToDisplayDoubleRounded(_latestStage.VerticalOffset));
                }

                return;
            }

            // Overwrites the text with freshly formatted values; used after a unit change, when
            // old text is meaningless.
            if (!_isWidthEditing)
            {
                Width = CmToDisplayText(_latestStage.Width);
            }

            if (!_isHeightEditing)
            {
                Height = CmToDisplayText(_latestStage.Height);
            }

            if (!_isHorizontalOffsetEditing)
            {
                HorizontalOffset = CmToDisplayText(_latestStage.HorizontalOffset);
            }

            if (!_isVerticalOffsetEditing)
            {
                VerticalOffset = CmToDisplayText(_latestStage.VerticalOffset);
            }
        }

        /// <summary>
        /// The profile limits are in metres. They are converted to whole centimetres first, so the
        /// displayed bounds lie on the same centimetre grid as stored values. They are then
        /// converted to the display unit and rounded.
        /// </summary>
        private void RefreshUnitDependentProperties()
        {
            CalibrationParameterProfile profile = CalibrationParameterResolver.Resolve(DisplayUnit);
            // Converts each metre limit to integer centimetres, the unit the store uses.
            int widthMinCm = DisplayUnitLength.MetersToCmInt(profile.WidthMin);
            int widthMaxCm = DisplayUnitLength.MetersToCmInt(profile.WidthMax);
            int heightMinCm = DisplayUnitLength.MetersToCmInt(profile.HeightMin);
            int heightMaxCm = DisplayUnitLength.MetersToCmInt(profile.HeightMax);
            int horizontalMinCm = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMin);
            int horizontalMaxCm = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMax);
            int verticalMinCm = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMin);
            int verticalMaxCm = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMax);

            // Each bound is converted to the display unit and rounded to DisplayDecimals. It is
            // kept as decimal so the label formatting and the length calculation below use the
            // same rounded value.
            decimal widthRangeMinRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(widthMinCm, DisplayUnit), DisplayDecimals);
            decimal widthRangeMaxRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(widthMaxCm, DisplayUnit), DisplayDecimals);
            decimal heightRangeMinRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(heightMinCm, DisplayUnit), DisplayDecimals);
            decimal heightRangeMaxRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(heightMaxCm, DisplayUnit), DisplayDecimals);
            decimal horizontalRangeMinRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(horizontalMinCm, DisplayUnit), DisplayDecimals);
            decimal horizontalRangeMaxRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(horizontalMaxCm, DisplayUnit), DisplayDecimals);
            decimal verticalRangeMinRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(verticalMinCm, DisplayUnit), DisplayDecimals);
            decimal verticalRangeMaxRounded =
                DisplayUnitLength.RoundToDisplayDecimals(
                    DisplayUnitLength.CmToDisplayValue(verticalMaxCm, DisplayUnit), DisplayDecimals);

            WidthMinValue = (double)widthRangeMinRounded;
            WidthMaxValue = (double)widthRangeMaxRounded;
            HeightMinValue = (double)heightRangeMinRounded;
            HeightMaxValue = (double)heightRangeMaxRounded;
            HorizontalOffsetMinValue = (double)horizontalRangeMinRounded;
            HorizontalOffsetMaxValue = (double)horizontalRangeMaxRounded;
            VerticalOffsetMinValue = (double)verticalRangeMinRounded;
            VerticalOffsetMaxValue = (double)verticalRangeMaxRounded;

            SizeRange = $"({DisplayUnitLength.Format(widthRangeMinRounded, DisplayDecimals)} - {DisplayUnitLength.Format(widthRangeMaxRounded, DisplayDecimals)})";
            OffsetRange = $"({DisplayUnitLength.Format(horizontalRangeMinRounded, DisplayDecimals)} - {DisplayUnitLength.Format(horizontalRangeMaxRounded, DisplayDecimals)})";

            // 10 cm expressed in the current unit; in metres this is 0.1, matching the field's
            // initial value.
            TicksValue =
                (double)DisplayUnitLength.CmToDisplayValue(TicksCm, DisplayUnit);

            // The field length is taken from the formatted width maximum; for example, a maximum
            // formatted as 12.50 allows 5 characters.
            string maxWidth = DisplayUnitLength.Format(widthRangeMaxRounded, DisplayDecimals);
            WidthHeightMaxLength = maxWidth.Length;

            // Uses the larger absolute horizontal bound plus one character for the sign; for
            // example, bounds -5.00 and 3.00 give "5.00", so the length is 5.
            string offsetMaxAbs = DisplayUnitLength.Format(
                Math.Max(Math.Abs(horizontalRangeMinRounded), Math.Abs(horizontalRangeMaxRounded)),
                DisplayDecimals);
            OffsetMaxLength = offsetMaxAbs.Length + 1;
        }

        /// <summary>
        /// Clamps each stored dimension into the current unit's profile limits, converted to
        /// centimetres the same way as in RefreshUnitDependentProperties.
        /// </summary>
        private void ClampCurrentStageByActiveProfile()
        {
            if (_latestStage is null)
            {
                return;
            }

            CalibrationParameterProfile profile = CalibrationParameterResolver.Resolve(DisplayUnit);
            int widthMin = DisplayUnitLength.MetersToCmInt(profile.WidthMin);
            int widthMax = DisplayUnitLength.MetersToCmInt(profile.WidthMax);
            int heightMin = DisplayUnitLength.MetersToCmInt(profile.HeightMin);
            int heightMax = DisplayUnitLength.MetersToCmInt(profile.HeightMax);
            int horizMin = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMin);
            int horizMax = DisplayUnitLength.MetersToCmInt(profile.HorizontalOffsetMax);
            int vertMin = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMin);
            int vertMax = DisplayUnitLength.MetersToCmInt(profile.VerticalOffsetMax);

            // Math.Clamp throws ArgumentException if a converted minimum exceeds its maximum.
            int clampedWidth = Math.Clamp(_latestStage.Width, widthMin, widthMax);
            int clampedHeight = Math.Clamp(_latestStage.Height, heightMin, heightMax);
            int clampedHorizontal = Math.Clamp(_latestStage.HorizontalOffset, horizMin, horizMax);
            int clampedVertical = Math.Clamp(_latestStage.VerticalOffset, vertMin, vertMax);

            // Only a value that actually moved is dispatched, so in-range stages cause no store
            // updates.
            if (clampedWidth != _latestStage.Width)
            {
                _store.Dispatch(new StageWidthUpdateAction { Width = clampedWidth });
            }

            if (clampedHeight != _latestStage.Height)
            {
                _store.Dispatch(new StageHeightUpdateAction { Height = clampedHeight });
            }

            if (clampedHorizontal != _latestStage.HorizontalOffset)
            {
                _store.Dispatch(new StageHorizontalOffsetUpdateAction { HorizontalOffset = clampedHorizontal });
            }

            if (clampedVertical != _latestStage.VerticalOffset)
            {
                _store.Dispatch(new StageVerticalOffsetUpdateAction { VerticalOffset = clampedVertical });
            }
        }

        /// <summary>
        /// Parses the width text, converts it from the display unit to centimetres and dispatches
        /// it. No range check is made here.
        /// </summary>
        private void ChangeWidth(string value)
        {
            // Unparsable text dispatches nothing, and the field keeps the typed text until editing
            // ends and the snap restores it.
            if (!TryParseDisplay(value, out decimal parsed))
            {
                return;
            }

            // DisplayValueToCm converts the parsed number into the integer centimetres held in the
            // store.
            int cm = DisplayUnitLength.DisplayValueToCm(parsed, DisplayUnit);
            _store.Dispatch(new StageWidthUpdateAction { Width = cm });
        }

        /// <summary>
        /// Same flow as ChangeWidth, dispatching a height update.
        /// </summary>
        private void ChangeHeight(string value)
        {
            if (!TryParseDisplay(value, out decimal parsed))
            {
                return;
            }

            int cm = DisplayUnitLength.DisplayValueToCm(parsed, DisplayUnit);
            _store.Dispatch(new StageHeightUpdateAction { Height = cm });
        }

        /// <summary>
        /// Same flow as ChangeWidth; negative input is passed through as a negative centimetre
        /// offset.
        /// </summary>
        private void ChangeHorizontalOffset(string value)
        {
            if (!TryParseDisplay(value, out decimal parsed))
            {
                return;
            }

            int cm = DisplayUnitLength.DisplayValueToCm(parsed, DisplayUnit);
            _store.Dispatch(new StageHorizontalOffsetUpdateAction { HorizontalOffset = cm });
        }

        /// <summary>
        /// Same flow as ChangeHorizontalOffset, dispatching a vertical offset update.
        /// </summary>
        private void ChangeVerticalOffset(string value)
        {
            if (!TryParseDisplay(value, out decimal parsed))
            {
                return;
            }

            int cm = DisplayUnitLength.DisplayValueToCm(parsed, DisplayUnit);
            _store.Dispatch(new StageVerticalOffsetUpdateAction { VerticalOffset = cm });
        }
    }
}
