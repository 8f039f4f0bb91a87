/*
 * Shows a labelled numeric text box and checks its string value against an inclusive MinValue to
 * MaxValue range, which drives a Visibility-typed warning flag. Each CurrentValue change re-runs
 * the range check and stores the last parsable value in _displayValue. While the user types,
 * CurrentValue is passed to ValueChangedCommand once the text is a complete decimal. Leaving the
 * field while the warning shows clamps the stored value into range and writes it back to
 * CurrentValue, which runs the check again.
 */
using Prism.Commands;
using static RoleSettingApp.Interactions.UseBehaviorSelector;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RoleSettingApp.Views.Extentions {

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
    public partial class CommonTextBoxWithLabel : UserControl {

        public static readonly DependencyProperty UseBehaviorProperty =
            DependencyProperty.Register(nameof(UseBehavior), typeof(UseBehaviorType), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(UseBehaviorType.None));

        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Defaults to "0.0" and binds two-way, so the value written back in TextBox_LostFocus
        /// reaches the bound source; every change runs OnCurrentValueChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(nameof(CurrentValue), typeof(string), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata("0.0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));

        /// <summary>
        /// MinValue and MaxValue have no change callback, so a new bound only affects the warning
        /// the next time CurrentValue changes or when the control loads; both default to 0, so any
        /// non-zero value is out of range until they are set.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty DecimalDigitsProperty =
            DependencyProperty.Register(nameof(DecimalDigits), typeof(int), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(2, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Holds a Visibility rather than a bool so a warning element can bind to it directly;
        /// CanUseValue is the only code in this class that computes it.
        /// </summary>
        public static readonly DependencyProperty IsRangeErrorVisibleProperty =
            DependencyProperty.Register(nameof(IsRangeErrorVisible), typeof(Visibility), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ValueRangeProperty =
            DependencyProperty.Register(nameof(ValueRange), typeof(string), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Registered without metadata, so it stays null until bound, and TextBox_TextChanged then
        /// skips the command.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand<string>), typeof(CommonTextBoxWithLabel));

        /// <summary>
        /// When false, an empty CurrentValue is not treated as a range error and a null
        /// CurrentValue clears _displayValue.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register(nameof(IsRequired), typeof(bool), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register(nameof(LabelWidth), typeof(double), typeof(CommonTextBoxWithLabel),
                new FrameworkPropertyMetadata(170.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public UseBehaviorType UseBehavior {
            get { return (UseBehaviorType)GetValue(UseBehaviorProperty); }
            set { SetValue(UseBehaviorProperty, value); }
        }

        public string ItemName {
            get { return (string)GetValue(ItemNameProperty); }
            set { SetValue(ItemNameProperty, value); }
        }

        public string CurrentValue {
            get { return (string)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public double MaxValue {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double MinValue {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxLength {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public int DecimalDigits {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }

        public Visibility IsRangeErrorVisible {
            get { return (Visibility)GetValue(IsRangeErrorVisibleProperty); }
            set { SetValue(IsRangeErrorVisibleProperty, value); }
        }

        public string ValueRange {
            get { return (string)GetValue(ValueRangeProperty); }
            set { SetValue(ValueRangeProperty, value); }
        }

        public bool IsRequired {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        public double LabelWidth {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        public DelegateCommand<string> ValueChangedCommand {
            get { return (DelegateCommand<string>)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        /// <summary>
        /// Last CurrentValue that parsed as a decimal, kept so TextBox_LostFocus still has a number
        /// to clamp after unparsable text such as "abc" was entered; starts empty.
        /// </summary>
        private string _displayValue;

        public CommonTextBoxWithLabel() {
            InitializeComponent();

            _displayValue = string.Empty;

            // Re-checks the range once loaded, because the default "0.0" never raises a change
            // callback and bounds set from XAML have no callback of their own.
            Loaded += (s, e) => {
                CanUseValue();
            };
        }

        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var item = d as CommonTextBoxWithLabel;

            if (item is not null) {

                // The warning is decided before _displayValue is updated; CanUseValue reads
                // CurrentValue, which already holds the new value.
                item.CanUseValue();

                // Only parsable values replace _displayValue, so after "5" is followed by "5x" it
                // still holds "5".
                if (decimal.TryParse(e.NewValue?.ToString(), out decimal result)) {

                    item._displayValue = result.ToString();

                } else if (!item.IsRequired && e.NewValue is null) {

                    item._displayValue = string.Empty;
                }
            }
        }

        /// <summary>
        /// 値が範囲内
        /// </summary>
        private void CanUseValue() {

            // Starts as Visible, so any value not shown to be in range, including text that does
            // not parse, shows the warning. With MinValue 0 and MaxValue 10, "10" hides it because
            // the bounds are inclusive, while "10.01" and "abc" show it.
            var visibility = Visibility.Visible;

            if (double.TryParse(CurrentValue, out double result)) {

                if (result >= MinValue && result <= MaxValue) {

                    visibility = Visibility.Hidden;
                }
            }

            // Checked last so that it overrides the failed parse of an empty string.
            if (!IsRequired && CurrentValue == string.Empty) {

                visibility = Visibility.Hidden;
            }

            IsRangeErrorVisible = visibility;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {

            // Nothing runs without a bound command or when the command refuses the value; both the
            // check and the call use CurrentValue, while the parse below reads the TextBox text.
            if (sender is TextBox textBox && ValueChangedCommand is not null && ValueChangedCommand.CanExecute(CurrentValue)) {

                if (decimal.TryParse(textBox.Text, out decimal decimalValue)) {

                    // A trailing '.' as in "12." still parses as a decimal, so this test stops the
                    // command firing while the fractional part is being typed.
                    if (!textBox.Text.EndsWith('.')) {

                        ValueChangedCommand.Execute(CurrentValue);
                    }
                }
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e) {

            // Acts only while the warning is shown; an in-range value is left exactly as typed.
            if (sender is TextBox && IsRangeErrorVisible == Visibility.Visible) {

                // Clamping goes through double, and MinValue must not exceed MaxValue or
                // Math.Clamp throws. With MinValue 0 and MaxValue 100, a stored "150" becomes
                // "100"; after "abc" was typed with "5" stored, the result is "5".
                if (decimal.TryParse(_displayValue, out decimal result)) {

                    _displayValue = Math.Clamp((double)result, MinValue, MaxValue).ToString();
                }

                // Writing CurrentValue runs OnCurrentValueChanged, which repeats the range check
                // and normally hides the warning; if _displayValue did not parse, it is written
                // back unchanged.
                CurrentValue = _displayValue;
            }
        }
    }
}
