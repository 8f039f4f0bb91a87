/*
 * Implements a numeric input whose value is a string in CurrentValue, bounded by MinValue and
 * MaxValue, with plus and minus buttons that step by TicksValue. Every change of CurrentValue
 * passes through OnCurrentValueChanged, which refreshes CanPlus, CanMinus and IsRangeErrorVisible
 * and caches the last parseable value in _displayValue. Each button clamps only to its own bound.
 * Losing focus truncates the cached value to two decimals, clamps it to both bounds and writes it
 * back. Bound commands are notified of clicks, parseable text changes and focus changes.
 */
using Prism.Commands;
using static RoleSettingApp.Interactions.UseBehaviorSelector;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RoleSettingApp.Views.Extentions
{
    /// <summary>
    /// CommonDoubleTextBoxAndButton.xaml の相互作用ロジック
    /// </summary>
    public partial class CommonDoubleTextBoxAndButton : UserControl
    {
        /// <summary>
        /// Holds the last CurrentValue that parsed, re-formatted by double.ToString; unparseable
        /// input never overwrites it, so TextBox_LostFocus restores the last good number.
        /// </summary>
        private string _displayValue;

        public CommonDoubleTextBoxAndButton()
        {
            InitializeComponent();

            this._displayValue = this.CurrentValue;

            // 初期状態でのボタンの無効化チェック
            this.Loaded += (s, e) =>
            {
                // The change callback never runs for the default "0", and the bounds may arrive
                // after CurrentValue, so the button states and the hint below are recomputed once
                // loaded.
                this.UpdateButtonStates();
            };

            // 範囲ヒントの表示/非表示の判定
            this.Loaded += (s, e) =>
            {
                this.CanUseValue();
            };
        }

        // UseBehaviorSelectorControlで使用する場合に必須
        public static readonly DependencyProperty CanCurrentValueChangeProperty =
            DependencyProperty.Register("UseBehavior", typeof(UseBehaviorType), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(UseBehaviorType.None));

        /// <summary>
        /// Changes raise OnCurrentValueChanged only when the string actually differs; the default
        /// "0" raises nothing.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(string), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata("0", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnCurrentValueChanged)));

        /// <summary>
        /// Both bounds default to 0.0, so until they are set only 0 is in range and both buttons
        /// are disabled at "0". The bounds have no change callback, so changing one later refreshes
        /// nothing until CurrentValue changes.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsRangeErrorVisibleProperty =
            DependencyProperty.Register("IsRangeErrorVisible", typeof(Visibility), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ValueRangeProperty =
            DependencyProperty.Register("ValueRange", typeof(string), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CanPlusProperty =
            DependencyProperty.Register("CanPlus", typeof(bool), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty CanMinusProperty =
            DependencyProperty.Register("CanMinus", typeof(bool), typeof(CommonDoubleTextBoxAndButton), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Registered without metadata, so it defaults to 0.0, and a click then only clamps and
        /// re-formats the value.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty =
            DependencyProperty.Register("TicksValue", typeof(double), typeof(CommonDoubleTextBoxAndButton));

        /// <summary>
        /// All three commands are optional; every handler checks for null, so the control works
        /// with none bound.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register("ValueChangedCommand", typeof(DelegateCommand<string>), typeof(CommonDoubleTextBoxAndButton));

        public static readonly DependencyProperty LostFocusCommandProperty =
            DependencyProperty.Register("LostFocusCommand", typeof(DelegateCommand<string>), typeof(CommonDoubleTextBoxAndButton));

        public static readonly DependencyProperty GotFocusCommandProperty =
            DependencyProperty.Register("GotFocusCommand", typeof(DelegateCommand), typeof(CommonDoubleTextBoxAndButton));

        /// <summary>
        /// Wraps CanCurrentValueChangeProperty, which is registered under the name UseBehavior and
        /// defaults to UseBehaviorType.None.
        /// </summary>
        public UseBehaviorType UseBehavior
        {
            get => (UseBehaviorType)GetValue(CanCurrentValueChangeProperty);
            set => SetValue(CanCurrentValueChangeProperty, value);
        }

        public string CurrentValue
        {
            get => (string)GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }

        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public Visibility IsRangeErrorVisible
        {
            get => (Visibility)GetValue(IsRangeErrorVisibleProperty);
            set => SetValue(IsRangeErrorVisibleProperty, value);
        }

        public string ValueRange
        {
            get => (string)GetValue(ValueRangeProperty);
            set => SetValue(ValueRangeProperty, value);
        }

        public Visibility ButtonVisibility
        {
            get => (Visibility)GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        public bool CanPlus
        {
            get => (bool)GetValue(CanPlusProperty);
            set => SetValue(CanPlusProperty, value);
        }

        public bool CanMinus
        {
            get => (bool)GetValue(CanMinusProperty);
            set => SetValue(CanMinusProperty, value);
        }

        public double TicksValue
        {
            get => (double)GetValue(TicksValueProperty);
            set => SetValue(TicksValueProperty, value);
        }

        public DelegateCommand<string>? ValueChangedCommand
        {
            get => (DelegateCommand<string>?)GetValue(ValueChangedCommandProperty);
            set => SetValue(ValueChangedCommandProperty, value);
        }

        public DelegateCommand<string>? LostFocusCommand
        {
            get => (DelegateCommand<string>?)GetValue(LostFocusCommandProperty);
            set => SetValue(LostFocusCommandProperty, value);
        }

        public DelegateCommand? GotFocusCommand
        {
            get => (DelegateCommand?)GetValue(GotFocusCommandProperty);
            set => SetValue(GotFocusCommandProperty, value);
        }

        /// <summary>
        /// Truncates toward zero at two decimals: 1.239 becomes floor(123.9) / 100 = 1.23, and
        /// -1.239 becomes -1.23, where Math.Floor alone would give -1.24.
        /// </summary>
        private static double TruncateDouble(double value)
        {
            double truncatedValue = Math.Floor(double.Parse((Math.Abs(value) * 100).ToString("G15"))) / 100;
            return value < 0 ? -truncatedValue : truncatedValue;
        }

        /// <summary>
        /// Refreshes the button and hint state first, then caches the parsed value re-formatted, so
        /// "1.50" is stored as "1.5"; unparseable text leaves the cache as it was.
        /// </summary>
        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommonDoubleTextBoxAndButton control)
            {
                control.UpdateButtonStates();
                control.CanUseValue();

                if (double.TryParse(e.NewValue?.ToString(), out double value))
                {
                    control._displayValue = value.ToString();
                }
            }
        }

        /// <summary>
        /// 範囲ヒントの表示/非表示の判定
        /// </summary>
        private void CanUseValue()
        {
            // Empty or unparseable text also shows the hint; with bounds 0 to 10, "10" hides it,
            // while "10.01" or "abc" shows it.
            Visibility visibility = Visibility.Visible;

            if (double.TryParse(this.CurrentValue, out double value))
            {
                if (value >= this.MinValue && value <= this.MaxValue)
                {
                    visibility = Visibility.Hidden;
                }
            }

            this.IsRangeErrorVisible = visibility;
        }

        private void UpdateButtonStates()
        {
            // A button is disabled only at its bound: with bounds 0 to 10, "10" gives CanPlus
            // false and CanMinus true.
            if (double.TryParse(this.CurrentValue, out double currentValue))
            {
                this.CanPlus = currentValue < this.MaxValue;
                this.CanMinus = currentValue > this.MinValue;
            }
            else
            {
                // Unparseable text keeps both buttons enabled, because a click counts it as 0 and
                // replaces it with a number.
                this.CanPlus = true;
                this.CanMinus = true;
            }
        }

        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            double number = double.TryParse(this.CurrentValue, out double currentValue) ? currentValue : 0;
            number += this.TicksValue;

            // Only MaxValue is enforced here: with MaxValue 10, TicksValue 1 and "9.5", the sum
            // 10.5 becomes 10, while a result below MinValue is kept.
            if (this.MaxValue < number)
            {
                number = this.MaxValue;
            }

            // Assigning CurrentValue runs OnCurrentValueChanged before the command, so the
            // buttons, hint and _displayValue already reflect the new string.
            this.CurrentValue = number.ToString();

            if (this.ValueChangedCommand is not null)
            {
                this.ValueChangedCommand.Execute(this.CurrentValue);
            }
        }

        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            double number = double.TryParse(this.CurrentValue, out double currentValue) ? currentValue : 0;
            number -= this.TicksValue;

            // Only MinValue is enforced: "0.3" minus a TicksValue of 0.5 gives -0.2, which becomes
            // 0.
            if (this.MinValue > number)
            {
                number = this.MinValue;
            }

            this.CurrentValue = number.ToString();

            if (this.ValueChangedCommand is not null)
            {
                this.ValueChangedCommand.Execute(this.CurrentValue);
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The command receives CurrentValue, not the TextBox text, and runs only if it is set
            // and CanExecute accepts that value.
            if (sender is TextBox textBox && this.ValueChangedCommand is not null && this.ValueChangedCommand.CanExecute(this.CurrentValue))
            {
                // 小数点入力などに対して中途入力値を適切に表示するために double.TryParse を追加
                if (double.TryParse(textBox.Text, out double _))
                {
                    // An empty box or a lone "-" fails to parse, so the command waits until the
                    // entry forms a number.
                    this.ValueChangedCommand.Execute(this.CurrentValue);
                }
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Takes no argument, unlike the two string commands.
            if (this.GotFocusCommand is not null && this.GotFocusCommand.CanExecute())
            {
                this.GotFocusCommand.Execute();
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Starts from _displayValue rather than the text, so invalid input reverts to the
                // last good number. Math.Clamp throws if MinValue exceeds MaxValue.
                if (double.TryParse(this._displayValue, out double value))
                {
                    // 小数点以下はフォーマットの都合上2桁で切り捨て
                    double truncatedValue = TruncateDouble(value);

                    // 範囲外の値が存在する場合、Minium/Maximumで上書き
                    this._displayValue = Math.Clamp(truncatedValue, this.MinValue, this.MaxValue).ToString();
                }

                // With bounds 0 to 10, a cached 12.345 truncates to 12.34 and clamps to 10, so
                // "10" is written back and passed to LostFocusCommand.
                this.CurrentValue = this._displayValue;

                if (this.LostFocusCommand is not null && this.LostFocusCommand.CanExecute(this.CurrentValue))
                {
                    this.LostFocusCommand.Execute(this.CurrentValue);
                }
            }
        }
    }
}
