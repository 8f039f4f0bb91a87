/*
 * Implements an integer input field whose string CurrentValue is two-way bound. Every change to it
 * runs OnCurrentValueChanged, which recomputes the plus/minus enabled flags and the range warning,
 * and remembers the last value that parses in _displayValue. The buttons step by TicksValue, bound
 * the result by one limit, write CurrentValue and then run ValueChangedCommand. Typing is reported
 * through TextChanged. Losing focus clamps the remembered number into MinValue..MaxValue and
 * writes it back. Loaded repeats the state refresh, because the limits can be set without any
 * value change.
 */
using Prism.Commands;

using static RoleSettingApp.Interactions.UseBehaviorSelector;

using System;
using System.Windows;
using System.Windows.Controls;

namespace RoleSettingApp.Views.Extentions
{
    /// <summary>
    /// CommonIntTextBoxAndButton.xaml の相互作用ロジック
    /// </summary>
    public partial class CommonIntTextBoxAndButton : UserControl
    {
        #region DependencyProperty
        public static readonly DependencyProperty CanCurrentValueChangeProperty =
            DependencyProperty.Register("UseBehavior", typeof(UseBehaviorType), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(UseBehaviorType.None));
        /// <summary>
        /// CurrentValue is a string so the box can hold text that is not a number; every reader
        /// parses it with int.TryParse. The default "0" never raises OnCurrentValueChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(string), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata("0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));

        /// <summary>
        /// MaxValue and MinValue have no change callback, so changing a limit alone does not
        /// refresh the buttons or the warning until CurrentValue changes or Loaded runs. With both
        /// at their default of 0, only "0" is in range.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsRangeErrorVisibleProperty =
            DependencyProperty.Register("IsRangeErrorVisible", typeof(Visibility), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ValueRangeProperty =
            DependencyProperty.Register("ValueRange", typeof(string), typeof(CommonIntTextBoxAndButton), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty CanPlusProperty =
            DependencyProperty.Register("CanPlus", typeof(bool), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CanMinusProperty =
            DependencyProperty.Register("CanMinus", typeof(bool), typeof(CommonIntTextBoxAndButton),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// With TicksValue at its default of 0, a button press does not move the value; it only
        /// applies that button's limit.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty =
            DependencyProperty.Register("TicksValue", typeof(int), typeof(CommonIntTextBoxAndButton));
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register("ValueChangedCommand", typeof(DelegateCommand<string>), typeof(CommonIntTextBoxAndButton));
        #endregion DependencyProperty

        #region base
        public UseBehaviorType UseBehavior
        {
            get { return (UseBehaviorType)GetValue(CanCurrentValueChangeProperty); }
            set { SetValue(CanCurrentValueChangeProperty, value); }
        }
        public string CurrentValue
        {
            get { return (string)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        public Visibility IsRangeErrorVisible
        {
            get { return (Visibility)GetValue(IsRangeErrorVisibleProperty); }
            set { SetValue(IsRangeErrorVisibleProperty, value); }
        }
        public string ValueRange
        {
            get { return (string)GetValue(ValueRangeProperty); }
            set { SetValue(ValueRangeProperty, value); }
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
        public int TicksValue
        {
            get { return (int)GetValue(TicksValueProperty); }
            set { SetValue(TicksValueProperty, value); }
        }
        public DelegateCommand<string> ValueChangedCommand
        {
            get { return (DelegateCommand<string>)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }


        /// <summary>
        /// Runs after the new value is stored, so UpdateButtonStates and CanUseValue already read
        /// it. _displayValue follows only values that parse as int; unparseable text leaves the
        /// last good number there for TextBox_LostFocus.
        /// </summary>
        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommonIntTextBoxAndButton control)
            {
                control.UpdateButtonStates();
                control.CanUseValue();

                if (int.TryParse(e.NewValue?.ToString(), out int v))
                {
                    control._displayValue = v.ToString();
                }
            }
        }
        /// <summary>
        /// The check includes both limits: with MinValue 0 and MaxValue 100, "0" and "100" hide the
        /// warning, while "101", "-1", "" or "1.5" show it.
        /// </summary>
        private void CanUseValue()
        {
            Visibility rangeErrorVisible = Visibility.Visible;

            if (int.TryParse(CurrentValue, out int result))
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
            // At a limit the matching button turns off, e.g. "100" with MaxValue 100 gives CanPlus
            // false and CanMinus true.
            if (int.TryParse(CurrentValue, out int result))
            {
                CanPlus = result < MaxValue;
                CanMinus = result > MinValue;
            }
            else
            {
                // Unparseable text enables both buttons, since the click handlers then step from
                // 0.
                CanPlus = true;
                CanMinus = true;
            }
        }

        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: CurrentValue "95", TicksValue 10, MaxValue 100 gives 105, lowered to "100";
            // text "x" steps from 0 to "10". Only MaxValue bounds this step.
            int currentIntValue = int.TryParse(CurrentValue, out int result) ? result : 0;

            currentIntValue += TicksValue;

            if (MaxValue < currentIntValue)
            {
                currentIntValue = MaxValue;
            }
            // Setting CurrentValue first runs OnCurrentValueChanged, so the buttons and warning
            // are refreshed before the command receives the new value.
            CurrentValue = currentIntValue.ToString();
            ValueChangedCommand?.Execute(CurrentValue);
        }
        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: "3" minus TicksValue 5 with MinValue 0 gives -2, raised to "0".
            int currentIntValue = int.TryParse(CurrentValue, out int result) ? result : 0;

            currentIntValue -= TicksValue;

            if (MinValue > currentIntValue)
            {
                currentIntValue = MinValue;
            }
            CurrentValue = currentIntValue.ToString();
            ValueChangedCommand?.Execute(CurrentValue);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox != null && ValueChangedCommand != null)
            {
                // Reports only when the box text parses as an int and the command accepts
                // CurrentValue; the argument passed is CurrentValue, not the typed text.
                if (ValueChangedCommand.CanExecute(CurrentValue) && int.TryParse(textbox.Text, out int newValue))
                {
                    ValueChangedCommand.Execute(CurrentValue);
                }
            }
        }
        #endregion base

        #region common
        /// <summary>
        /// Last value that parsed as an int, kept as text. It stays empty until CurrentValue first
        /// changes to a number.
        /// </summary>
        private string _displayValue;

        public CommonIntTextBoxAndButton()
        {
            InitializeComponent();
            _displayValue = string.Empty;
            // Re-runs both refreshes once loaded, since a default CurrentValue with bound limits
            // may never raise the value callback.
            Loaded += (s, e) => UpdateButtonStates();
            Loaded += (s, e) => CanUseValue();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Clamps the remembered number, not the box text: with MinValue 0 and MaxValue
                // 100, a remembered "150" becomes "100". Math.Clamp throws if MinValue exceeds
                // MaxValue. If no value ever parsed, CurrentValue becomes the empty string, which
                // shows the range warning.
                if (int.TryParse(_displayValue, out int value))
                {
                    _displayValue = Math.Clamp(value, MinValue, MaxValue).ToString();
                }
                CurrentValue = _displayValue;
            }
        }
        #endregion common
    }
}
