/*
 * Ties three sliders and a number box to one CurrentValue dependency property and turns user edits
 * into ValueChangingCommand and ValueChangedCommand calls. Slider moves reach the control through
 * routed ValueChanged and MouseLeftButtonUp handlers registered on the UserControl itself. There,
 * values that land between TicksValue steps are snapped, and thumb releases fire the changed
 * command. Typed text is buffered in _displayValue by TextChanged and only written to
 * CurrentValue, clamped, when the box loses focus. When CertainRangeSliderVisible is on,
 * UpdateSliderPositionAndSize places a narrower slider over the disabled full-range one. That
 * layout is recomputed on load, on width changes and on Min, Max or CertainRangeMin changes.
 */
namespace RoleSettingApp.Views.Extentions
{
    using Prism.Commands;
    using static RoleSettingApp.Interactions.UseBehaviorSelector;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// CustomSliderTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomSliderTextBox : UserControl
    {
        /// <summary>
        /// Pixels taken off the measured track width before converting values to pixels, and added
        /// back to the range slider's width so its own end margins line up.
        /// </summary>
        private const double SLIDERSIDEMARGIN = 16;
        private const double LEFTPADDING = 8;
        /// <summary>
        /// Tolerance below which a value counts as already on a step, so floating-point noise such
        /// as 24.9999999 against 25 does not trigger a snap.
        /// </summary>
        private const double SNAPEPSILON = 0.000001;

        /// <summary>
        /// Last integer text seen in the box or derived from CurrentValue; CommitTextValue parses
        /// this instead of the box text, so invalid keystrokes fall back to the last good number.
        /// </summary>
        private string _displayValue;
        /// <summary>
        /// Re-entry guard, set while Slider_ValueChanging writes a snapped CurrentValue, because
        /// that write updates the bound sliders and raises ValueChanged again synchronously.
        /// </summary>
        private bool _isAdjustingSliderValue;
        public CustomSliderTextBox()
        {
            this.InitializeComponent();

            this._displayValue = string.Empty;

            // 起動時にスライダー周りのデザインを調整する
            this.Loaded += (s, e) =>
            {
                // The hidden full-range slider is measured because Hidden keeps its layout slot,
                // so its ActualWidth is the track width whether or not the overlay is shown; it is
                // 0 before layout or when SliderVisible collapses the grid, and then nothing is
                // computed.
                if (this.DisableTargetValue != null && this.DisableTargetValue.ActualWidth > 0)
                {
                    this.UpdateSliderPositionAndSize(this.DisableTargetValue.ActualWidth);
                }

                if (double.TryParse(this.CurrentValue.ToString(), out double cv))
                {
                    // Seeds the buffer so focusing and leaving the box without typing recommits
                    // the current value, e.g. CurrentValue 12.6 gives "13".
                    this._displayValue = ((int)Math.Round(cv, MidpointRounding.AwayFromZero)).ToString();
                }
            };

            // ユーザーコントロールのサイズが変更されたときに、スライダー周りのデザインを調整する
            this.SizeChanged += (s, e) =>
            {
                // Only width changes matter because the overlay's margin and width are horizontal.
                if (e.WidthChanged)
                {
                    if (this.DisableTargetValue != null && this.DisableTargetValue.ActualWidth > 0)
                    {
                        this.UpdateSliderPositionAndSize(this.DisableTargetValue.ActualWidth);
                    }
                }
            };

            // Registered with handledEventsToo set to true because the slider's thumb handles
            // mouse button events itself, so an ordinary handler would not see the release of a
            // drag.
            this.AddHandler(
                Slider.MouseLeftButtonUpEvent,
                new MouseButtonEventHandler(this.Slider_MouseLeftButtonUp),
                true);

            // ValueChanged bubbles from all three sliders into one handler; since CurrentValue is
            // bound to each, a single change can arrive once per slider whose value moved.
            this.AddHandler(
                Slider.ValueChangedEvent,
                new RoutedPropertyChangedEventHandler<double>(this.Slider_ValueChanging),
                true);
        }

        /// <summary>
        /// Current values that can change flags.
        /// </summary>
        public bool CanCurrentValueChange
        {
            get { return (bool)this.GetValue(CanCurrentValueChangeProperty); }
            set { this.SetValue(CanCurrentValueChangeProperty, value); }
        }
        /// <summary>
        /// Defaults to false, which disables both interactive sliders and the text box until the
        /// host sets it.
        /// </summary>
        public static readonly DependencyProperty CanCurrentValueChangeProperty =
            DependencyProperty.Register(
                nameof(CanCurrentValueChange),
                typeof(bool),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Use behaviors.
        /// </summary>
        public UseBehaviorType UseBehavior
        {
            get { return (UseBehaviorType)this.GetValue(UseBehaviorProperty); }
            set { this.SetValue(UseBehaviorProperty, value); }
        }
        public static readonly DependencyProperty UseBehaviorProperty =
            DependencyProperty.Register(
                nameof(UseBehavior),
                typeof(UseBehaviorType),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(UseBehaviorType.None));

        /// <summary>
        /// Item name.
        /// </summary>
        public string ItemName
        {
            get { return (string)this.GetValue(ItemNameProperty); }
            set { this.SetValue(ItemNameProperty, value); }
        }
        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(
                nameof(ItemName),
                typeof(string),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Current values.
        /// </summary>
        public double CurrentValue
        {
            get { return (double)this.GetValue(CurrentValueProperty); }
            set { this.SetValue(CurrentValueProperty, value); }
        }
        
        /// <summary>
        /// Binds two-way by default so a host binding receives slider and text edits without
        /// stating Mode; OnCurrentValueChanged keeps the text box and _displayValue in step.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(
                nameof(CurrentValue),
                typeof(double),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnCurrentValueChanged)); // 値の変更時にTextBoxを更新するコールバック

        /// <summary>
        /// Maximum values.
        /// </summary>
        public double MaxValue
        {
            get { return (double)this.GetValue(MaxValueProperty); }
            set { this.SetValue(MaxValueProperty, value); }
        }
        /// <summary>
        /// Changing MaxValue, MinValue or CertainRangeMinValue recomputes the range overlay
        /// geometry through OnSliderSizePropertiesChanged.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                nameof(MaxValue),
                typeof(double),
                typeof(CustomSliderTextBox),
                // 値の変更時、デザインを調整する
                new FrameworkPropertyMetadata(0.0, OnSliderSizePropertiesChanged));

        /// <summary>
        /// Minimum values.
        /// </summary>
        public double MinValue
        {
            get { return (double)this.GetValue(MinValueProperty); }
            set { this.SetValue(MinValueProperty, value); }
        }
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                nameof(MinValue),
                typeof(double),
                typeof(CustomSliderTextBox),
                // 値の変更時、デザインを調整する
                new FrameworkPropertyMetadata(0.0, OnSliderSizePropertiesChanged));

        /// <summary>
        /// A certain range of minimum values.
        /// </summary>
        public double CertainRangeMinValue
        {
            get { return (double)this.GetValue(CertainRangeMinValueProperty); }
            set { this.SetValue(CertainRangeMinValueProperty, value); }
        }
        public static readonly DependencyProperty CertainRangeMinValueProperty =
            DependencyProperty.Register(
                nameof(CertainRangeMinValue),
                typeof(double),
                typeof(CustomSliderTextBox),
                // 値の変更時、デザインを調整する
                new FrameworkPropertyMetadata(0.0, OnSliderSizePropertiesChanged));

        /// <summary>
        /// Frequency of tick marks.
        /// </summary>
        public double TickFrequency
        {
            get { return (double)this.GetValue(TickFrequencyProperty); }
            set { this.SetValue(TickFrequencyProperty, value); }
        }
        /// <summary>
        /// Used both as the sliders' tick spacing and, in UpdateSliderPositionAndSize, as a pixel
        /// offset shifting the range slider left; its default of 0 gives no offset.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register(
                nameof(TickFrequency),
                typeof(double),
                typeof(CustomSliderTextBox));

        /// <summary>
        /// Tick mark value.
        /// </summary>
        public double TicksValue
        {
            get { return (double)this.GetValue(TicksValueProperty); }
            set { this.SetValue(TicksValueProperty, value); }
        }
        /// <summary>
        /// Step size for snapping in Slider_ValueChanging; with no default metadata it starts at 0,
        /// and any value of 0 or less turns snapping off.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty =
            DependencyProperty.Register(
                nameof(TicksValue),
                typeof(double),
                typeof(CustomSliderTextBox));

        /// <summary>
        /// Maximum accent icon showing maximum values.
        /// </summary>
        public UIElement MaxIcon
        {
            get { return (UIElement)this.GetValue(MaxIconProperty); }
            set { this.SetValue(MaxIconProperty, value); }
        }
        public static readonly DependencyProperty MaxIconProperty =
            DependencyProperty.Register(
                nameof(MaxIcon),
                typeof(UIElement),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Minimum accent icon showing minimum values.
        /// </summary>
        public UIElement MinIcon
        {
            get { return (UIElement)this.GetValue(MinIconProperty); }
            set { this.SetValue(MinIconProperty, value); }
        }
        public static readonly DependencyProperty MinIconProperty =
            DependencyProperty.Register(
                nameof(MinIcon),
                typeof(UIElement),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Bind the command executed to the event when changed.
        /// </summary>
        public DelegateCommand ValueChangedCommand
        {
            get { return (DelegateCommand)this.GetValue(ValueChangedCommandProperty); }
            set { this.SetValue(ValueChangedCommandProperty, value); }
        }
        /// <summary>
        /// Executed as the commit signal: on a mouse release over a slider part, after a snapped
        /// change made without mouse capture, and after the text box loses focus; skipped when null
        /// or when CanExecute is false.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand), typeof(CustomSliderTextBox));

        /// <summary>
        /// Bind the command executed to the change event.
        /// </summary>
        public DelegateCommand ValueChangingCommand
        {
            get { return (DelegateCommand)this.GetValue(ValueChangingCommandProperty); }
            set { this.SetValue(ValueChangingCommandProperty, value); }
        }
        /// <summary>
        /// Executed while the value is moving, and only for changes that land between TicksValue
        /// steps.
        /// </summary>
        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.Register(nameof(ValueChangingCommand), typeof(DelegateCommand), typeof(CustomSliderTextBox));

        /// <summary>
        /// Margins of the text that show maximum and minimum values.
        /// </summary>
        public Thickness TextMargin
        {
            get { return (Thickness)this.GetValue(TextMarginProperty); }
            set { this.SetValue(TextMarginProperty, value); }
        }
        public static readonly DependencyProperty TextMarginProperty =
            DependencyProperty.Register(
                nameof(TextMargin),
                typeof(Thickness),
                typeof(CustomSliderTextBox),
                new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The value "A degree between given values".
        /// </summary>
        public string ValueRange
        {
            get { return (string)this.GetValue(ValueRangeProperty); }
            set { this.SetValue(ValueRangeProperty, value); }
        }
        public static readonly DependencyProperty ValueRangeProperty =
            DependencyProperty.Register(
                nameof(ValueRange),
                typeof(string),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The maximum number of character that can be set in the TextBox.
        /// </summary>
        public int MaxLength
        {
            get { return (int)this.GetValue(MaxLengthProperty); }
            set { this.SetValue(MaxLengthProperty, value); }
        }
        /// <summary>
        /// Passed to the text box, where the default 0 means no length limit.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register(
                nameof(MaxLength),
                typeof(int),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// A flag to toggle the visibility of the slider.
        /// </summary>
        public bool CertainRangeSliderVisible
        {
            get { return (bool)this.GetValue(CertainRangeSliderVisibleProperty); }
            set { this.SetValue(CertainRangeSliderVisibleProperty, value); }
        }

        /// <summary>
        /// When true, the styles hide the enabled full slider and show the disabled full-range one
        /// as a backdrop, with CloseUpFollowingTargetValue laid over the part from
        /// CertainRangeMinValue to MaxValue; CommitTextValue then uses CertainRangeMinValue as its
        /// lower bound.
        /// </summary>
        public static readonly DependencyProperty CertainRangeSliderVisibleProperty =
            DependencyProperty.Register(
                nameof(CertainRangeSliderVisible),
                typeof(bool),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(false));

        public bool SliderVisible
        {
            get { return (bool)this.GetValue(SliderVisibleProperty); }
            set { this.SetValue(SliderVisibleProperty, value); }
        }

        /// <summary>
        /// When false the slider row and the min/max labels collapse, leaving the label row and the
        /// text box.
        /// </summary>
        public static readonly DependencyProperty SliderVisibleProperty =
            DependencyProperty.Register(
                nameof(SliderVisible),
                typeof(bool),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// A certain range of slider margins.
        /// </summary>
        public Thickness CertainRangeSliderMargin
        {
            get { return (Thickness)this.GetValue(CertainRangeSliderMarginProperty); }
            private set { this.SetValue(CertainRangeSliderMarginProperty, value); }
        }
        /// <summary>
        /// Only UpdateSliderPositionAndSize writes this, as the left margin that positions the
        /// range slider over the backdrop.
        /// </summary>
        public static readonly DependencyProperty CertainRangeSliderMarginProperty =
            DependencyProperty.Register(
                nameof(CertainRangeSliderMargin),
                typeof(Thickness),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(new Thickness(0)));

        /// <summary>
        /// A certain range of slider width.
        /// </summary>
        public double CertainRangeSliderWidth
        {
            get { return (double)this.GetValue(CertainRangeSliderWidthProperty); }
            private set { this.SetValue(CertainRangeSliderWidthProperty, value); }
        }
        /// <summary>
        /// The NaN default lets the range slider size itself until UpdateSliderPositionAndSize sets
        /// a computed width.
        /// </summary>
        public static readonly DependencyProperty CertainRangeSliderWidthProperty =
            DependencyProperty.Register(
                nameof(CertainRangeSliderWidth),
                typeof(double),
                typeof(CustomSliderTextBox),
                new FrameworkPropertyMetadata(double.NaN));

        // 値の変更をハンドルする
        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTextBox control)
            {
                // 依存関係オブジェクト (コントロール自身) の CurrentValue プロパティは更新済みなので、
                // TextBox の Text プロパティを更新します。
                // (UpdateSourceTrigger="PropertyChanged" で、TextBox の Text が更新され、
                //  それが CurrentValue に反映されるが、逆の方向として CurrentValue が
                //  TextBox の Text に反映されるように）
                if (control.CurrentValueTextBox != null)
                {
                    // CurrentValue の変更が UI に反映されるまでの微小なタイムラグを考慮すると、
                    // この方法が最も安全といえる。
                    control.CurrentValueTextBox.Text = control.CurrentValue.ToString("0");

                    // Syncs the commit buffer to the new value so a later LostFocus commits this
                    // value rather than older typed text; setting Text above also raises
                    // TextChanged, which writes the buffer as well.
                    if (double.TryParse(e.NewValue?.ToString(), out double newVal))
                    {
                        control._displayValue = ((int)Math.Round(newVal, MidpointRounding.AwayFromZero)).ToString();
                    }
                }
            }
        }

        // デザインを調整する
        private static void OnSliderSizePropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CustomSliderTextBox slider)
            {
                return;
            }

            // UserControl全体のサイズ (Width) が確定している場合のみ処理する
            if (slider.DisableTargetValue != null && slider.DisableTargetValue.ActualWidth > 0)
            {
                // 幅が確定したら、最小部分は透過にし、最大部分は着色する幅を計算して設定する
                slider.UpdateSliderPositionAndSize(slider.DisableTargetValue.ActualWidth);
            }
        }

        // 調整部分のスライダーが押されたときに、ChangedCommandが通知されるのを防ぐ処理
        private static bool HasThumbOrRepeatButtonAncestor(DependencyObject obj)
        {
            // Walks up from the released element through its visual parents and returns true at
            // the first Thumb, RepeatButton or TickBar, meaning the release happened on the
            // slider's own parts; a null start returns false.
            while (obj != null)
            {
                if (obj is Thumb || obj is RepeatButton || obj is TickBar)
                {
                    return true;
                }

                obj = VisualTreeHelper.GetParent(obj);
            }

            return false;
        }

        private Slider GetSliderFromEventSource(object source)
        {
            if (source is Slider slider)
            {
                return slider;
            }

            DependencyObject current = source as DependencyObject;
            while (current != null)
            {
                if (current is Slider visualTreeSlider)
                {
                    return visualTreeSlider;
                }

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }

        /// <summary>
        /// Converts values to pixels over the measured track and writes the range slider's margin
        /// and width. Example: base width 216 leaves 200 px; Min 0 and Max 100 give 2 px per unit;
        /// TickFrequency 5 gives a 10 px offset; CertainRangeMinValue 40 gives margin 80 + 8 − 10 +
        /// 0.8 = 78.8 and width 60 × 2 + 16 = 136.
        /// </summary>
        private void UpdateSliderPositionAndSize(double baseSliderWidth)
        {
            // baseSliderWidth が 0 以下の場合は処理しない
            if (baseSliderWidth <= 0)
            {
                return;
            }

            // UserControl全体の幅から、両サイドの余白を差し引く
            double sliderWidth = baseSliderWidth - SLIDERSIDEMARGIN;

            double totalRange = this.MaxValue - this.MinValue;
            // A zero or inverted range would divide by zero or give negative sizes, so the overlay
            // keeps its previous geometry.
            if (totalRange <= 0)
            {
                return;
            }

            // スライダーの全体的な「1単位（1アイコン間の進行距離）あたりのピクセル数」
            double pixelsPerUnit = sliderWidth / totalRange;

            // スライダーの目盛り値に見た目を合わせるためのピクセル距離
            double tickOffset = this.TickFrequency * pixelsPerUnit;

            // 範囲スライダーのMinがスライダー全体のMin以下の場合は合わせる
            // スライダー全体のMinを変更しても、範囲スライダーは移動するが、このソースコードでは範囲スライダーに対して
            // 移動処理はしていない
            if (this.CertainRangeMinValue < this.MinValue)
            {
                // Raising CertainRangeMinValue here re-enters this method through its change
                // callback, which lays out with the new value before this call continues and
                // writes the same results.
                this.CertainRangeMinValue = this.MinValue;
            }

            // 透過させずに色を付ける値の範囲
            double certainRangeWidth = this.MaxValue - this.CertainRangeMinValue;

            // スライダー全体のMinから範囲スライダーのMinまでの距離
            double marginLeft = ((CertainRangeMinValue - MinValue) * pixelsPerUnit) + LEFTPADDING - tickOffset + 0.8;//便宜上 + 0.8を足している
            double sliderWidthRangeWidth = certainRangeWidth * pixelsPerUnit + SLIDERSIDEMARGIN;

            this.CertainRangeSliderMargin = new Thickness(marginLeft, 0, 0, 0);
            this.CertainRangeSliderWidth = sliderWidthRangeWidth;
        }

        /// <summary>
        /// Fires ValueChangedCommand only when the release lands on a thumb, track repeat button or
        /// tick bar, so releases elsewhere on the control, such as in the text box, do not commit.
        /// </summary>
        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (HasThumbOrRepeatButtonAncestor(e.OriginalSource as DependencyObject))
            {
                if (this.ValueChangedCommand != null && this.ValueChangedCommand.CanExecute())
                {
                    this.ValueChangedCommand.Execute();
                }
            }
        }

        private void Slider_ValueChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Ignores the ValueChanged events caused by this handler's own CurrentValue write
            // below.
            if (this._isAdjustingSliderValue)
            {
                return;
            }

            if (e.OriginalSource is not Slider slider)
            {
                return;
            }

            // ドラッグ中の連続変更値
            if (this.TicksValue > 0)
            {
                // Snapping uses the sender slider's own Minimum and Maximum, so for the range
                // slider the steps count from CertainRangeMinValue.
                double snappedValue = this.SnapToStep(e.NewValue, slider.Minimum, slider.Maximum, this.TicksValue);
                // A value already on a step does nothing here, so neither command fires for it.
                if (Math.Abs(snappedValue - e.NewValue) > SNAPEPSILON)
                {
                    if (e.NewValue != e.OldValue)
                    {
                        if (this.ValueChangingCommand != null && this.ValueChangingCommand.CanExecute())
                        {
                            this.ValueChangingCommand.Execute();
                        }
                    }

                    // With mouse capture inside the slider, as during a thumb drag, the off-step
                    // value is left alone and the commit waits for the button release; otherwise,
                    // as when CurrentValue was set from the text box, the value is snapped and
                    // committed at once.
                    if (!slider.IsMouseCaptureWithin)
                    {
                        // 数値入力のみの変更の場合は、丸めをしておく
                        this._isAdjustingSliderValue = true;
                        // Writing CurrentValue instead of slider.Value updates every bound slider
                        // and the text box together; the flag swallows the ValueChanged events
                        // this produces.
                        this.CurrentValue = snappedValue;
                        this._isAdjustingSliderValue = false;

                        if (this.ValueChangedCommand != null && this.ValueChangedCommand.CanExecute())
                        {
                            this.ValueChangedCommand.Execute();
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rounds to the nearest multiple of step counted from minimum, then clamps into range;
        /// Math.Round rounds midpoints to even, so with minimum 0 and step 5, 23 gives 25 but 12.5
        /// gives 10. maximum must not be below minimum, or Math.Clamp throws.
        /// </summary>
        private double SnapToStep(double value, double minimum, double maximum, double step)
        {
            if (step <= 0)
            {
                return Math.Clamp(value, minimum, maximum);
            }

            double steppedValue = Math.Round((value - minimum) / step);
            return Math.Clamp(minimum + steppedValue * step, minimum, maximum);
        }

        // 数値の入力のみ通す処理
        private void CurrentValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string inputText = e.Text;
            foreach (char c in inputText)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true; // 数値以外はキャンセル
                    return;
                }
            }
        }

        // 入力された値を保持する
        private void CurrentValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Only text that parses as an int replaces the buffer: after typing "45" and then
                // "45a", "4.5" or clearing the box, a commit still uses 45.
                if (int.TryParse(textBox.Text, out int result))
                {
                    this._displayValue = textBox.Text;
                }
            }
        }

        // 入力が終わり、フォーカスが外れて確定する処理
        private void CurrentValueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.CommitTextValue();
        }

        /// <summary>
        /// Parses the buffer, clamps it, writes CurrentValue, rewrites the box and buffer from the
        /// result, then fires ValueChangedCommand; a buffer that does not parse just restores the
        /// box from CurrentValue.
        /// </summary>
        private void CommitTextValue()
        {
            if (this.CurrentValueTextBox == null)
            {
                return;
            }

            if (double.TryParse(this._displayValue, out double newValue))
            {
                // With the overlay shown the lower bound is CertainRangeMinValue: for Min 0, range
                // minimum 40 and Max 100, typing 20 commits 40 and typing 150 commits 100. The
                // bound must not exceed MaxValue, or Math.Clamp throws.
                double minForClamp = this.CertainRangeSliderVisible
                    ? this.CertainRangeMinValue
                    : this.MinValue;

                double clampedValue = Math.Clamp(newValue, minForClamp, this.MaxValue);
                CurrentValue = clampedValue;
                // Reading CurrentValue back, not the clamped number, picks up any snapping
                // Slider_ValueChanging applied while the assignment reached the sliders.
                string displayText = this.CurrentValue.ToString("0");
                this.CurrentValueTextBox.Text = displayText;
                this._displayValue = displayText;

                // A snapped value was already committed by Slider_ValueChanging.
                if (Math.Abs(this.CurrentValue - clampedValue) <= SNAPEPSILON
                    && this.ValueChangedCommand != null && this.ValueChangedCommand.CanExecute())
                {
                    this.ValueChangedCommand.Execute();
                }
                else
                {
                    this.CurrentValueTextBox.Text = this.CurrentValue.ToString("0");
                }
            }
            else
            {
                this.CurrentValueTextBox.Text = this.CurrentValue.ToString("0");
            }
        }
    }
}
