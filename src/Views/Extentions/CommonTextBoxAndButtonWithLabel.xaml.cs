/*
 * Implements a labelled decimal input field whose string CurrentValue is two-way bound and parsed
 * in the current culture. Changes to the value or to either limit recompute the plus/minus flags
 * and the range warning. Value changes also remember the last parseable number and copy the text
 * into ValueTextBox, while two flags mute the TextChanged events that this copy causes. Typing
 * reports each complete, parseable entry to ValueChangedCommand without touching CurrentValue.
 * Focus loss either reverts text that no longer matches CurrentValue or clamps and commits it. The
 * buttons step by TicksValue in decimal arithmetic, clamp to both limits, write CurrentValue and
 * then run the command.
 */
using Prism.Commands;

using static RoleSettingApp.Interactions.UseBehaviorSelector;

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RoleSettingApp.Views.Extentions
{
    /// <summary>
    /// さまざまな設定値に使うコントロール
    /// </summary>
    public partial class CommonTextBoxAndButtonWithLabel : UserControl
    {
        #region DependencyProperty
        public static readonly DependencyProperty UseBehaviorProperty =
            DependencyProperty.Register(nameof(UseBehavior), typeof(UseBehaviorType), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(UseBehaviorType.None));
        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// The default "0.0" raises no callback, so the initial button and warning states come from
        /// the Loaded handlers.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(nameof(CurrentValue), typeof(string), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata("0.0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));
        /// <summary>
        /// Limit changes rerun the button and warning refresh, so limits bound after the value
        /// still give correct states.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeRelatedValueChanged));
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeRelatedValueChanged));
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register(nameof(MaxLength), typeof(int), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty DecimalDigitsProperty =
            DependencyProperty.Register(nameof(DecimalDigits), typeof(int), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(2, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsRangeErrorVisibleProperty =
            DependencyProperty.Register(nameof(IsRangeErrorVisible), typeof(Visibility), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ValueRangeProperty =
            DependencyProperty.Register(nameof(ValueRange), typeof(string), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty CanPlusProperty =
            DependencyProperty.Register(nameof(CanPlus), typeof(bool), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CanMinusProperty =
            DependencyProperty.Register(nameof(CanMinus), typeof(bool), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty TicksValueProperty =
            DependencyProperty.Register(nameof(TicksValue), typeof(double), typeof(CommonTextBoxAndButtonWithLabel));
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand<string>), typeof(CommonTextBoxAndButtonWithLabel));
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register(nameof(LabelWidth), typeof(double), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(170.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// True from the moment keyboard focus enters the box until TextBox_LostFocus finishes. It
        /// binds two-way so the screen can see that an edit is in progress.
        /// </summary>
        public static readonly DependencyProperty IsTextEditingProperty =
            DependencyProperty.Register(nameof(IsTextEditing), typeof(bool), typeof(CommonTextBoxAndButtonWithLabel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        #endregion DependencyProperty

        #region base
        public UseBehaviorType UseBehavior
        {
            get { return (UseBehaviorType)GetValue(UseBehaviorProperty); }
            set { SetValue(UseBehaviorProperty, value); }
        }
        public string ItemName
        {
            get { return GetValue(ItemNameProperty) as string ?? string.Empty; }
            set { SetValue(ItemNameProperty, value); }
        }
        public string CurrentValue
        {
            // Null is read as the empty string, so every parser below receives a non-null text.
            get { return GetValue(CurrentValueProperty) as string ?? string.Empty; }
            set { SetValue(CurrentValueProperty, value); }
        }
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }
        public Visibility IsRangeErrorVisible
        {
            get { return (Visibility)GetValue(IsRangeErrorVisibleProperty); }
            set { SetValue(IsRangeErrorVisibleProperty, value); }
        }
        public string ValueRange
        {
            get { return GetValue(ValueRangeProperty) as string ?? string.Empty; }
            set { SetValue(ValueRangeProperty, value); }
        }
        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }
        public bool CanPlus
        {
            get { return (bool)GetValue(CanPlusProperty); }
            set { SetValue(CanPlusProperty, value); }
        }
        public bool CanMinus
        {
            get { return (bool)GetValue(CanMinusProperty); }
            set { SetValue(CanMinusProperty, value); }
        }
        public double TicksValue
        {
            get { return (double)GetValue(TicksValueProperty); }
            set { SetValue(TicksValueProperty, value); }
        }
        public bool IsTextEditing
        {
            get { return (bool)GetValue(IsTextEditingProperty); }
            set { SetValue(IsTextEditingProperty, value); }
        }
        public DelegateCommand<string>? ValueChangedCommand
        {
            get { return GetValue(ValueChangedCommandProperty) as DelegateCommand<string>; }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        /// <summary>
        /// Set only while SynchronizeTextBoxText writes the box, so the TextChanged raised
        /// synchronously by that write is not treated as user input.
        /// </summary>
        private bool _isSynchronizingText;
        /// <summary>
        /// Stays set after a sync until a Background-priority dispatcher callback clears it, so
        /// TextChanged events raised later in the same cycle are also ignored; typing after that is
        /// reported again.
        /// </summary>
        private bool _suppressProgrammaticTextChanged;

        /// <summary>
        /// NumberStyles.Number accepts surrounding whitespace, a leading or trailing sign, the
        /// culture's decimal separator and group separators, but no exponent. Parsing and the
        /// ToString calls below both use CurrentCulture, so the text round-trips. Stepping uses
        /// decimal so that, for example, 0.2 + 0.1 gives exactly 0.3.
        /// </summary>
        private static bool TryParseDecimal(string? text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
        /// <summary>
        /// The double parse is used only for the range and button checks, which compare against the
        /// double limits.
        /// </summary>
        private static bool TryParseDouble(string? text, out double value)
        {
            return double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// Order matters: the states refresh first (CurrentValue already holds the new value), then
        /// _displayValue is updated only if the text parses, then the box is rewritten if its text
        /// differs. Example: a binding sets "2.50" while the box shows "2.5"; the strings differ,
        /// so the box becomes "2.50".
        /// </summary>
        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommonTextBoxAndButtonWithLabel? control = d as CommonTextBoxAndButtonWithLabel;
            if (control is null)
            {
                return;
            }

            control.UpdateButtonStates();
            control.CanUseValue();

            string newText = e.NewValue as string ?? string.Empty;
            if (TryParseDecimal(newText, out decimal decimalValue))
            {
                // Reformatting through decimal keeps the scale, so "2.50" stays "2.50", while
                // surrounding spaces are dropped.
                control._displayValue = decimalValue.ToString(CultureInfo.CurrentCulture);
            }

            if (control.NeedsTextSynchronization(newText))
            {
                // The flag is raised before the write and lowered at Background priority, which
                // runs after higher-priority work such as queued input, render and data-binding
                // operations.
                control._suppressProgrammaticTextChanged = true;
                control.SynchronizeTextBoxText(newText);
                control.Dispatcher.BeginInvoke(new Action(() =>
                {
                    control._suppressProgrammaticTextChanged = false;
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        private static void OnRangeRelatedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommonTextBoxAndButtonWithLabel control)
            {
                control.UpdateButtonStates();
                control.CanUseValue();
            }
        }

        private bool NeedsTextSynchronization(string? newText)
        {
            // ValueTextBox is null until InitializeComponent creates it; returning false then
            // skips the copy.
            if (ValueTextBox == null)
            {
                return false;
            }

            // The comparison is ordinal, so "1.0" and "1.00" count as different and trigger a
            // rewrite.
            return !string.Equals(ValueTextBox.Text, newText, StringComparison.Ordinal);
        }

        private void SynchronizeTextBoxText(string? newText)
        {
            if (ValueTextBox == null)
            {
                return;
            }

            if (string.Equals(ValueTextBox.Text, newText, StringComparison.Ordinal))
            {
                return;
            }

            _isSynchronizingText = true;
            try
            {
                ValueTextBox.Text = newText;
                // Moving the caret to the end makes further typing append to the copied value.
                ValueTextBox.CaretIndex = ValueTextBox.Text.Length;
            }
            finally
            {
                _isSynchronizingText = false;
            }
        }
        private void CanUseValue()
        {
            Visibility rangeErrorVisible = Visibility.Visible;

            // Both limits are allowed: with MinValue 0.5 and MaxValue 2, "2" hides the warning,
            // while "2.01" or "" show it.
            if (TryParseDouble(CurrentValue, out double result))
            {
                if (result >= MinValue && result <= MaxValue)
                {
                    rangeErrorVisible = Visibility.Hidden;
                }
            }

            this.IsRangeErrorVisible = rangeErrorVisible;
        }

        /// <summary>
        /// ボタンの有効/無効状態 更新
        /// </summary>
        private void UpdateButtonStates()
        {
            if (TryParseDouble(CurrentValue, out double result))
            {
                CanPlus = result < MaxValue;
                CanMinus = result > MinValue;
            }
            else
            {
                // Unparseable text enables both buttons, because the click handlers then fall back
                // to _displayValue or 0.
                CanPlus = true;
                CanMinus = true;
            }
        }

        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: CurrentValue "1.9", TicksValue 0.2, MaxValue 2 gives 2.1, clamped to "2".
            // TryParseDecimal leaves 0 on failure, so if neither CurrentValue nor _displayValue
            // parses, the step starts from 0.
            if (!TryParseDecimal(CurrentValue, out decimal parsedValue))
            {
                // Fallback only when the source value is unexpectedly not parseable.
                TryParseDecimal(_displayValue, out parsedValue);
            }

            parsedValue += (decimal)TicksValue;
            // The clamp runs in double because the limits are double, and the result is cast back
            // to decimal for formatting. Math.Clamp throws if MinValue exceeds MaxValue.
            double clampedValue = Math.Clamp((double)parsedValue, MinValue, MaxValue);
            string nextValueText = ((decimal)clampedValue).ToString(CultureInfo.CurrentCulture);

            // Assigning CurrentValue runs OnCurrentValueChanged, which refreshes the states and
            // rewrites the box under the suppress flag before the command receives the same text.
            CurrentValue = nextValueText;
            ValueChangedCommand?.Execute(nextValueText);
        }
        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            if (!TryParseDecimal(CurrentValue, out decimal parsedValue))
            {
                // Fallback only when the source value is unexpectedly not parseable.
                TryParseDecimal(_displayValue, out parsedValue);
            }

            // Example: "0.1" minus TicksValue 0.5 with MinValue 0 gives -0.4, raised to "0".
            parsedValue -= (decimal)TicksValue;
            double clampedValue = Math.Clamp((double)parsedValue, MinValue, MaxValue);
            string nextValueText = ((decimal)clampedValue).ToString(CultureInfo.CurrentCulture);

            CurrentValue = nextValueText;
            ValueChangedCommand?.Execute(nextValueText);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is not TextBox textbox)
            {
                return;
            }

            // Both flags drop events caused by writes from code, so a value pushed in from
            // CurrentValue is not echoed back to the command.
            if (_isSynchronizingText)
            {
                return;
            }

            if (_suppressProgrammaticTextChanged)
            {
                return;
            }

            // With a "." separator, "12." ends with it and is skipped, while "12.5" is reported.
            // Empty or whitespace text reports nothing.
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string inputText = textbox.Text;

            if (string.IsNullOrWhiteSpace(inputText))
            {
                return;
            }

            // Keep model value unchanged until commit to avoid backspace/digit deletion lag.
            if (inputText == "-" || inputText == "+" || inputText.EndsWith(decimalSeparator, StringComparison.Ordinal))
            {
                return;
            }

            if (ValueChangedCommand == null)
            {
                return;
            }

            // Passes the typed text itself, not CurrentValue, and does not consult CanExecute.
            // CurrentValue is not written here; it changes only through the binding, the buttons
            // or TextBox_LostFocus.
            if (TryParseDecimal(inputText, out decimal parsedValue))
            {
                ValueChangedCommand.Execute(inputText);
            }
        }
        #endregion base

        #region common
        /// <summary>
        /// Last CurrentValue that parsed as a decimal, in current-culture form. It starts empty and
        /// serves as the fallback for the buttons and for focus loss.
        /// </summary>
        private string _displayValue;

        public CommonTextBoxAndButtonWithLabel()
        {
            InitializeComponent();
            _displayValue = string.Empty;
            // With the defaults "0.0", MinValue 0 and MaxValue 0, no callback has run yet, so
            // Loaded turns off both buttons and hides the warning.
            Loaded += (s, e) => UpdateButtonStates();
            Loaded += (s, e) => CanUseValue();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is not TextBox textBox)
            {
                return;
            }

            // If the box text no longer equals CurrentValue, for example typed text that was never
            // fed back through the binding, the edit is discarded: the box resets to CurrentValue
            // and no command runs.
            if (!string.Equals(textBox.Text, CurrentValue, StringComparison.Ordinal))
            {
                SynchronizeTextBoxText(CurrentValue);
                _displayValue = CurrentValue;
                IsTextEditing = false;
                return;
            }

            // Otherwise the matching text is clamped and committed: with MinValue 0 and MaxValue
            // 10, "12.5" becomes "10", CurrentValue is set, and the command runs if CanExecute
            // accepts it. If neither text parses, the previous _displayValue is written unchanged.
            if (TryParseDecimal(textBox.Text, out decimal decimalValue)
                || TryParseDecimal(_displayValue, out decimalValue))
            {
                double clampedValue = Math.Clamp((double)decimalValue, MinValue, MaxValue);
                _displayValue = ((decimal)clampedValue).ToString(CultureInfo.CurrentCulture);
            }
            CurrentValue = _displayValue;

            if (ValueChangedCommand is not null && ValueChangedCommand.CanExecute(CurrentValue))
            {
                ValueChangedCommand.Execute(CurrentValue);
            }

            IsTextEditing = false;
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Marks the start of an edit; the flag is cleared only in TextBox_LostFocus.
            IsTextEditing = true;
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Keep editing flag alive until LostFocus handling completes commit/revert.
        }
        #endregion common
    }
}
