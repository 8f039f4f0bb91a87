/*
 * Shows a labelled numeric text box for lengths, parses its string value with the current culture
 * and checks it against an inclusive MinValue to MaxValue range, without flagging incomplete input
 * such as "-" or "3.". The range check runs on load, on every change of CurrentValue, MinValue or
 * MaxValue, and on every text change. Each complete, parsable edit is passed as raw text to
 * ValueChangedCommand. On losing focus the value is clamped, converted through DisplayUnitLength
 * for DisplayUnit, rounded and formatted to DecimalDigits, written back and passed to the command
 * again. Keyboard focus switches IsTextEditing for the bound source.
 */
using Prism.Commands;
using static RoleSettingApp.Interactions.UseBehaviorSelector;
using RoleSettingApp.Models.States;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RoleSettingApp.Views.Extentions;

/// <summary>
/// WHY:
/// 写入時に IME を ON / OFF する行為は仕様を複雑にするだけの不必要な行為であり不採用としました。
/// 
/// どのような変化が考えられるか
/// - TextPropertyChanged の 更新タイミングは
///     UserControlに紐づいた View(MainWindowView)が UpdateSource するタイミングと考えます
///     
/// == 目標
/// コントロールをより安定させたい
/// 
/// </summary>
public partial class CommonTextBoxWithLabelNoButton : System.Windows.Controls.UserControl {

    public static readonly DependencyProperty UseBehaviorProperty =
        DependencyProperty.Register(nameof(UseBehavior), typeof(UseBehaviorType), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(UseBehaviorType.None));

    public static readonly DependencyProperty ItemNameProperty =
        DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(string.Empty));

    public static readonly DependencyProperty CurrentValueProperty =
        DependencyProperty.Register(nameof(CurrentValue), typeof(string), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata("0.0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));

    /// <summary>
    /// Changing either bound re-runs CanUseValue through OnRangeRelatedValueChanged, so the warning
    /// follows bounds that arrive after the value; both default to 0.
    /// </summary>
    public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(0d, OnRangeRelatedValueChanged));

    public static readonly DependencyProperty MinValueProperty =
        DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(0d, OnRangeRelatedValueChanged));

    public static readonly DependencyProperty MaxLengthProperty =
        DependencyProperty.Register("MaxLength", typeof(int), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(0));

    public static readonly DependencyProperty DecimalDigitsProperty =
        DependencyProperty.Register(nameof(DecimalDigits), typeof(int), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(2));

    public static readonly DependencyProperty LabelWidthProperty =
        DependencyProperty.Register(nameof(LabelWidth), typeof(double), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(170.0));

    public static readonly DependencyProperty ValueRangeProperty =
        DependencyProperty.Register(nameof(ValueRange), typeof(string), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(string.Empty));

    /// <summary>
    /// Two-way, so the bound source can tell whether the user is typing; set on keyboard focus and
    /// cleared by both LostFocus and LostKeyboardFocus.
    /// </summary>
    public static readonly DependencyProperty IsTextEditingProperty =
        DependencyProperty.Register(nameof(IsTextEditing), typeof(bool), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty ValueChangedCommandProperty =
        DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand<string>), typeof(CommonTextBoxWithLabelNoButton));

    public static readonly DependencyProperty IsRangeErrorVisibleProperty =
        DependencyProperty.Register(nameof(IsRangeErrorVisible), typeof(Visibility), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(Visibility.Hidden));

    /// <summary>
    /// Selects the unit that TextBox_LostFocus passes to the DisplayUnitLength conversion; defaults
    /// to Meter.
    /// </summary>
    public static readonly DependencyProperty DisplayUnitProperty =
        DependencyProperty.Register(nameof(DisplayUnit), typeof(DisplayUnit), typeof(CommonTextBoxWithLabelNoButton),
            new FrameworkPropertyMetadata(DisplayUnit.Meter));

    public UseBehaviorType UseBehavior {
        get { return (UseBehaviorType)GetValue(UseBehaviorProperty); }
        set { SetValue(UseBehaviorProperty, value); }
    }

    public string ItemName {
        get { return (string)GetValue(ItemNameProperty); }
        set { SetValue(ItemNameProperty, value); }
    }

    public string CurrentValue {
        // A null value is read as an empty string, so CanUseValue and the parsers never receive
        // null.
        get { return (string)(GetValue(CurrentValueProperty) as string ?? string.Empty); }
        set { SetValue(CurrentValueProperty, value); }
    }
    /// <summary>
    /// double
    /// </summary>
    public double MaxValue {
        get { return (double)GetValue(MaxValueProperty); }
        set { SetValue(MaxValueProperty, value); }
    }

    /// <summary>
    /// double
    /// </summary>
    public double MinValue {
        get { return (double)GetValue(MinValueProperty); }
        set { SetValue(MinValueProperty, value); }
    }
    /// <summary>
    /// int
    /// </summary>
    public int MaxLength {
        get { return (int)GetValue(MaxLengthProperty); }
        set { SetValue(MaxLengthProperty, value); }
    }
    /// <summary>
    /// int
    /// </summary>
    public int DecimalDigits {
        get { return (int)GetValue(DecimalDigitsProperty); }
        set { SetValue(DecimalDigitsProperty, value); }
    }
    /// <summary>
    /// double
    /// </summary>
    public double LabelWidth {
        get { return (double)GetValue(LabelWidthProperty); }
        set { SetValue(LabelWidthProperty, value); }
    }

    public string ValueRange {
        get { return (GetValue(ValueRangeProperty) as string ?? string.Empty); }
        set { SetValue(ValueRangeProperty, value); }
    }

    public bool IsTextEditing {
        get { return (bool)GetValue(IsTextEditingProperty); }
        set { SetValue(IsTextEditingProperty, value); }
    }


    public DelegateCommand<string> ValueChangedCommand {
        get { return (GetValue(ValueChangedCommandProperty) as DelegateCommand<string>); }
        set { SetValue(ValueChangedCommandProperty, value); }
    }

    public Visibility IsRangeErrorVisible {
        get { return (Visibility)GetValue(IsRangeErrorVisibleProperty); }
        set { SetValue(IsRangeErrorVisibleProperty, value); }
    }

    public DisplayUnit DisplayUnit {
        get { return (DisplayUnit)GetValue(DisplayUnitProperty); }
        set { SetValue(DisplayUnitProperty, value); }
    }

    /// <summary>
    /// Last CurrentValue that parsed, re-formatted in the current culture; TextBox_LostFocus falls
    /// back to it when CurrentValue no longer parses.
    /// </summary>
    private string _displayValue = string.Empty;

    public CommonTextBoxWithLabelNoButton() {

        InitializeComponent();

        // Evaluates the warning once loaded, since default property values never raise the change
        // callbacks.
        Loaded += (_,_) => {
            CanUseValue();
        };
    }

    /// <summary>
    /// 日本語キーボードの小数点「。」など含めたパースはユーザビリティへの配慮がなく採用しない
    /// </summary>
    private static bool TryParseDecimal(string text, out decimal value) {
        // NumberStyles.Number accepts surrounding white space, a leading or trailing sign, group
        // separators and a decimal point, but no exponent, so under an English culture "1,234.5"
        // parses and "1e3" does not.
        return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
    }

    private static bool TryParseDouble(string text, out double value) {
        return double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
    }

    private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is not CommonTextBoxWithLabelNoButton item) {
            return;
        }

        item.CanUseValue();

        // Unparsable text leaves _displayValue at the last good number, so "7" followed by "7a"
        // keeps "7".
        if (TryParseDecimal(e.NewValue as string ?? string.Empty, out decimal nextValue)) {
            item._displayValue = nextValue.ToString(CultureInfo.CurrentCulture);
        }
    }

    private static void OnRangeRelatedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is not CommonTextBoxWithLabelNoButton item) {
            return;
        }

        item.CanUseValue();
    }

    private void CanUseValue() {

        // 未入力: エラーではなく「非表示」扱い
        if (string.IsNullOrWhiteSpace(CurrentValue)) {
            IsRangeErrorVisible = Visibility.Hidden;
            return;
        }

        // 編集途中で有効な数値が完成していない場合もエラーとしない
        string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        // The separator comes from the current culture, as in the parsers, so "3." counts as
        // incomplete only where "." is that separator.
        if (CurrentValue == "-" || CurrentValue == "+" || CurrentValue.EndsWith(decimalSeparator, StringComparison.Ordinal)) {
            IsRangeErrorVisible = Visibility.Hidden;
            return;
        }

        // Bounds are inclusive: with MinValue 0 and MaxValue 10, "10" hides the warning, "12"
        // shows it, and text that does not parse, such as "abc", shows it too.
        if (TryParseDouble(CurrentValue, out double result)) {

            if (result >= MinValue && result <= MaxValue) {
                IsRangeErrorVisible = Visibility.Hidden;
            } else {
                IsRangeErrorVisible = Visibility.Visible;
            }
        } else {
            IsRangeErrorVisible = Visibility.Visible;
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
        if (sender is not TextBox textBox) {
            return;
        }

        string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        string currentText = textBox.Text;

        // Empty text never reaches the command; only the warning is refreshed.
        if (string.IsNullOrWhiteSpace(currentText)) {
            CanUseValue();
            return;
        }

        // パース前に完成していない入力（"-" / "+" / decimalSeparator終端）ではコマンド実行しない
        if (currentText == "-" || currentText == "+" || currentText.EndsWith(decimalSeparator, StringComparison.Ordinal)) {
            CanUseValue();
            return;
        }

        // The warning is judged from CurrentValue, while the parse and the command below use the
        // TextBox text itself.
        CanUseValue();

        if (ValueChangedCommand is null) {
            return;
        }

        // The command receives the raw text, not a clamped or rounded value; clamping and rounding
        // happen only when focus is lost.
        if (TryParseDecimal(currentText, out decimal decimalValue) && ValueChangedCommand.CanExecute(currentText)) {
            ValueChangedCommand.Execute(currentText);
        }
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e) {
        IsTextEditing = false;

        // Falls back to the last good value; if that also fails, TryParse leaves result at 0,
        // which is then clamped, so it becomes 5 when MinValue is 5.
        if (!TryParseDecimal(CurrentValue, out decimal result)) {
            TryParseDecimal(_displayValue, out result);
        }

        // MinValue must not exceed MaxValue or Math.Clamp throws. The clamped value is converted
        // to centimetres for DisplayUnit and back, then rounded and formatted to DecimalDigits;
        // with MaxValue 100, "150" enters the conversion as 100.
        int cmValue = Common.DisplayUnitLength.DisplayValueToCm((decimal)Math.Clamp((double)result, MinValue, MaxValue), DisplayUnit);
        decimal displayValue = Common.DisplayUnitLength.CmToDisplayValue(cmValue, DisplayUnit);
        string formattedValue = Common.DisplayUnitLength.Format(Common.DisplayUnitLength.RoundToDisplayDecimals(displayValue, DecimalDigits), DecimalDigits);

        // Both hold the same formatted text, so a later fallback starts from it.
        _displayValue = formattedValue;
        CurrentValue = formattedValue;
        // Called explicitly because assigning an unchanged CurrentValue raises no change callback,
        // and the warning must still match the final value.
        CanUseValue();

        // Runs on every focus loss, even when the value did not change, so the bound source always
        // receives the final formatted value.
        if (ValueChangedCommand != null && ValueChangedCommand.CanExecute(CurrentValue)) {
            ValueChangedCommand.Execute(CurrentValue);
        }
    }

    private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
        IsTextEditing = true;
    }

    /// <summary>
    /// Also clears the flag for keyboard focus moves that do not raise LostFocus.
    /// </summary>
    private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
        IsTextEditing = false;
    }
}
