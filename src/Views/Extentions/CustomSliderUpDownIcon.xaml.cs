/*
 * Implements a stepped value editor: CurrentValue is shared two-way with up to three sliders and
 * is moved by the minus and plus buttons in TicksValue steps. Every change to CurrentValue or to
 * the limits runs UpdateButtonStates, so each button is enabled only while a step toward MaxValue
 * or toward the lower bound is still possible. When CertainRangeSliderVisible is set, a disabled
 * full-range slider is shown with an active slider over it. The active slider's left margin and
 * width are computed from the full slider's actual width, so its track lines up with the part from
 * CertainRangeMinValue to MaxValue. Slider moves arrive through the bubbling ValueChanged event,
 * where off-step values are snapped and the host is told through ValueChangingCommand and
 * ValueChangedCommand; button clicks and mouse releases on slider parts also run
 * ValueChangedCommand.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;


namespace RoleSettingApp.Views.Extentions
{
    public partial class CustomSliderUpDownIcon : UserControl
    {
        /// <summary>
        /// Pixels subtracted from the full slider's actual width to get the usable track length,
        /// and added back to the overlay width; a 216 px slider leaves a 200 px track.
        /// </summary>
        private const double SLIDERSIDEMARGIN = 16.0;
        /// <summary>
        /// Fixed left offset, in pixels, added to the overlay's computed left margin.
        /// </summary>
        private const double LEFTPADDING = 8.0;
        /// <summary>
        /// Tolerance for treating a slider value as already on a step, so floating-point noise from
        /// step arithmetic does not start another snap.
        /// </summary>
        private const double SNAPEPSILON = 1e-6;
        /// <summary>
        /// Set only while Slider_ValueChanging writes a snapped value into CurrentValue; that write
        /// flows back to the bound sliders and raises ValueChanged again, and this flag makes the
        /// nested call return at once.
        /// </summary>
        private bool _isAdjustingSliderValue;

        /// <summary>
        /// Bound to IsEnabled of the two editable sliders and false by default, so they stay inert
        /// until the host enables them; the buttons do not read it.
        /// </summary>
        public static readonly DependencyProperty CanCurrentValueChangeProperty =
    DependencyProperty.Register(
        nameof(CanCurrentValueChange),
        typeof(bool),
        typeof(CustomSliderUpDownIcon),
        new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(
                nameof(ItemName),
                typeof(string),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Two-way by default so a host binding receives values set by buttons, sliders and
        /// snapping; every change reruns UpdateButtonStates whatever its source.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register(
                nameof(CurrentValue),
                typeof(double),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(
                    defaultValue: 0.0,
                    flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    propertyChangedCallback: OnCurrentValueChanged));

        public static readonly DependencyProperty CurrentStateProperty =
           DependencyProperty.Register(
               nameof(CurrentState),
               typeof(object),
               typeof(CustomSliderUpDownIcon),
               new FrameworkPropertyMetadata(null));

        /// <summary>
        /// MinValue, MaxValue and CertainRangeMinValue share one callback, since each affects both
        /// which buttons can step and the overlay geometry.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                nameof(MaxValue),
                typeof(double),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(
                    defaultValue: 0.0,
                    propertyChangedCallback: OnSliderSizePropertiesChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                nameof(MinValue),
                typeof(double),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(
                    defaultValue: 0.0,
                    propertyChangedCallback: OnSliderSizePropertiesChanged));

        /// <summary>
        /// Lower bound of the overlay slider; while the overlay is visible it is also where the
        /// minus button becomes disabled. It is raised to MinValue when the geometry is computed.
        /// </summary>
        public static readonly DependencyProperty CertainRangeMinValueProperty =
            DependencyProperty.Register(
                nameof(CertainRangeMinValue),
                typeof(double),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(
                    defaultValue: 0.0,
                    propertyChangedCallback: OnSliderSizePropertiesChanged));

        /// <summary>
        /// Tick spacing passed to all three sliders; UpdateSliderPositionAndSize also converts it
        /// to pixels and shifts the overlay left by that amount.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register(
                nameof(TickFrequency),
                typeof(double),
                typeof(CustomSliderUpDownIcon));

        /// <summary>
        /// Step size used by both buttons and by snapping; snapping is skipped when it is zero or
        /// negative.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty =
            DependencyProperty.Register(
                nameof(TicksValue),
                typeof(double),
                typeof(CustomSliderUpDownIcon));

        /// <summary>
        /// Output flags written by UpdateButtonStates and bound to IsEnabled of the plus and minus
        /// buttons; a value set from outside is overwritten on the next value or limit change.
        /// </summary>
        public static readonly DependencyProperty CanPlusValueProperty =
            DependencyProperty.Register(
                nameof(CanPlusValue),
                typeof(bool),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty CanMinusValueProperty =
            DependencyProperty.Register(
                nameof(CanMinusValue),
                typeof(bool),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty MaxIconProperty =
            DependencyProperty.Register(
                nameof(MaxIcon),
                typeof(UIElement),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty MinIconProperty =
            DependencyProperty.Register(
                nameof(MinIcon),
                typeof(UIElement),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty CurrentIconProperty =
            DependencyProperty.Register(
                nameof(CurrentIcon),
                typeof(UIElement),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Run after a committed change: a button step, a snap, or a mouse release on a slider
        /// part.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register(
                nameof(ValueChangedCommand),
                typeof(DelegateCommand),
                typeof(CustomSliderUpDownIcon));

        /// <summary>
        /// Run while a slider value moves to an off-step position, including during thumb drags,
        /// before any snap is applied.
        /// </summary>
        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.Register(
                nameof(ValueChangingCommand),
                typeof(DelegateCommand),
                typeof(CustomSliderUpDownIcon));

        public static readonly DependencyProperty DragStartedCommandProperty =
            DependencyProperty.Register(
                nameof(DragStartedCommand),
                typeof(DelegateCommand),
                typeof(CustomSliderUpDownIcon));

        public static readonly DependencyProperty DragCompletedCommandProperty =
            DependencyProperty.Register(
                nameof(DragCompletedCommand),
                typeof(DelegateCommand),
                typeof(CustomSliderUpDownIcon));


        public static readonly DependencyProperty TextMarginProperty =
    DependencyProperty.Register(
        nameof(TextMargin),
        typeof(Thickness),
        typeof(CustomSliderUpDownIcon),
        new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty CertainRangeSliderVisibleProperty =
            DependencyProperty.Register(
                nameof(CertainRangeSliderVisible),
                typeof(bool),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SliderVisibleProperty =
            DependencyProperty.Register(
                nameof(SliderVisible),
                typeof(bool),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Computed by UpdateSliderPositionAndSize and settable only here; margin and width place
        /// the overlay slider over the matching part of the full slider.
        /// </summary>
        public static readonly DependencyProperty CertainRangeSliderMarginProperty =
    DependencyProperty.Register(
        nameof(CertainRangeSliderMargin),
        typeof(Thickness),
        typeof(CustomSliderUpDownIcon),
        new FrameworkPropertyMetadata(new Thickness(0)));

        /// <summary>
        /// NaN leaves the overlay at automatic width until the first geometry pass has a measured
        /// width.
        /// </summary>
        public static readonly DependencyProperty CertainRangeSliderWidthProperty =
            DependencyProperty.Register(
                nameof(CertainRangeSliderWidth),
                typeof(double),
                typeof(CustomSliderUpDownIcon),
                new FrameworkPropertyMetadata(double.NaN));

        private DelegateCommand<object> _onThumbDragStartedCommand;
        private DelegateCommand<object> _onThumbDragCompletedCommand;

        public CustomSliderUpDownIcon()
        {
            InitializeComponent();

            // The sliders have no measured width before layout, so button states and overlay
            // geometry are computed again once the control is loaded.
            Loaded += (s, e) =>
            {
                this.UpdateButtonStates();

                if (DisableTargetValue != null && DisableTargetValue.ActualWidth > 0)
                {
                    UpdateSliderPositionAndSize(DisableTargetValue.ActualWidth);
                }
            };

            // Height-only changes do not move the track, so only width changes recompute the
            // overlay.
            SizeChanged += (s, e) =>
            {
                if (e.WidthChanged)
                {
                    if (DisableTargetValue != null && DisableTargetValue.ActualWidth > 0)
                    {
                        UpdateSliderPositionAndSize(DisableTargetValue.ActualWidth);
                    }
                }
            };

            // handledEventsToo is true so these handlers still run when a slider or its thumb has
            // already marked the routed event handled; ValueChanged bubbles up here from all three
            // sliders.
            AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_MouseLeftButtonUp), true);
            AddHandler(RangeBase.ValueChangedEvent, new RoutedPropertyChangedEventHandler<double>(Slider_ValueChanging), true);
        }

        public bool CanCurrentValueChange
        {
            get => (bool)GetValue(CanCurrentValueChangeProperty);
            set => SetValue(CanCurrentValueChangeProperty, value);
        }
        public string ItemName
        {
            get => (string)GetValue(ItemNameProperty);
            set => SetValue(ItemNameProperty, value);
        }

        public double CurrentValue
        {
            get => (double)GetValue(CurrentValueProperty);
            set => SetValue(CurrentValueProperty, value);
        }

        public object CurrentState
        {
            get => GetValue(CurrentStateProperty);
            set => SetValue(CurrentStateProperty, value);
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

        public double CertainRangeMinValue
        {
            get => (double)GetValue(CertainRangeMinValueProperty);
            set => SetValue(CertainRangeMinValueProperty, value);
        }

        public double TickFrequency
        {
            get => (double)GetValue(TickFrequencyProperty);
            set => SetValue(TickFrequencyProperty, value);
        }

        public double TicksValue
        {
            get => (double)GetValue(TicksValueProperty);
            set => SetValue(TicksValueProperty, value);
        }

        public bool CanPlusValue
        {
            get => (bool)GetValue(CanPlusValueProperty);
            set => SetValue(CanPlusValueProperty, value);
        }

        public bool CanMinusValue
        {
            get => (bool)GetValue(CanMinusValueProperty);
            set => SetValue(CanMinusValueProperty, value);
        }

        public UIElement MaxIcon
        {
            get => (UIElement)GetValue(MaxIconProperty);
            set => SetValue(MaxIconProperty, value);
        }

        public UIElement MinIcon
        {
            get => (UIElement)GetValue(MinIconProperty);
            set => SetValue(MinIconProperty, value);
        }

        public UIElement CurrentIcon
        {
            get => (UIElement)GetValue(CurrentIconProperty);
            set => SetValue(CurrentIconProperty, value);
        }

        public DelegateCommand ValueChangedCommand
        {
            get => (DelegateCommand)GetValue(ValueChangedCommandProperty);
            set => SetValue(ValueChangedCommandProperty, value);
        }

        public DelegateCommand ValueChangingCommand
        {
            get => (DelegateCommand)GetValue(ValueChangingCommandProperty);
            set => SetValue(ValueChangingCommandProperty, value);
        }

        public DelegateCommand DragStartedCommand
        {
            get => (DelegateCommand)GetValue(DragStartedCommandProperty);
            set => SetValue(DragStartedCommandProperty, value);
        }

        public DelegateCommand DragCompletedCommand
        {
            get => (DelegateCommand)GetValue(DragCompletedCommandProperty);
            set => SetValue(DragCompletedCommandProperty, value);
        }

        public Thickness TextMargin
        {
            get => (Thickness)GetValue(TextMarginProperty);
            set => SetValue(TextMarginProperty, value);
        }

        public bool CertainRangeSliderVisible
        {
            get => (bool)GetValue(CertainRangeSliderVisibleProperty);
            set => SetValue(CertainRangeSliderVisibleProperty, value);
        }

        public bool SliderVisible
        {
            get => (bool)GetValue(SliderVisibleProperty);
            set => SetValue(SliderVisibleProperty, value);
        }

        public Thickness CertainRangeSliderMargin
        {
            get => (Thickness)GetValue(CertainRangeSliderMarginProperty);
            private set => SetValue(CertainRangeSliderMarginProperty, value);
        }

        public double CertainRangeSliderWidth
        {
            get => (double)GetValue(CertainRangeSliderWidthProperty);
            private set => SetValue(CertainRangeSliderWidthProperty, value);
        }

        /// <summary>
        /// Lazily created adapters that ignore their parameter and forward thumb drag start and
        /// completion to the host's commands when those are set.
        /// </summary>
        public DelegateCommand<object> OnThumbDragStartedCommand =>
            _onThumbDragStartedCommand ??= new DelegateCommand<object>(_ => DragStartedCommand?.Execute());

        public DelegateCommand<object> OnThumbDragCompletedCommand =>
            _onThumbDragCompletedCommand ??= new DelegateCommand<object>(_ => DragCompletedCommand?.Execute());

        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderUpDownIcon thisInstance)
            {
                thisInstance.UpdateButtonStates();
            }
        }

        /// <summary>
        /// Geometry is recomputed only once the full slider has a measured width; before that, the
        /// Loaded handler does it.
        /// </summary>
        private static void OnSliderSizePropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderUpDownIcon thisInstance)
            {
                thisInstance.UpdateButtonStates();

                if (thisInstance.DisableTargetValue != null && thisInstance.DisableTargetValue.ActualWidth > 0)
                {
                    thisInstance.UpdateSliderPositionAndSize(thisInstance.DisableTargetValue.ActualWidth);
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the released element and reports whether it lies within a
        /// Thumb, RepeatButton or TickBar, meaning the slider's working parts rather than its
        /// background; null input gives false.
        /// </summary>
        private static bool HasThumbOrRepeatButtonAncestor(DependencyObject obj)
        {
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

        /// <summary>
        /// Returns the source itself if it is a Slider, otherwise the nearest Slider among its
        /// visual parents, or null when there is none.
        /// </summary>
        private Slider GetSliderFromEventSource(object source)
        {
            if (source is Slider directSlider)
            {
                return directSlider;
            }

            var depObject = source as DependencyObject;
            while (depObject != null)
            {
                if (depObject is Slider slider)
                {
                    return slider;
                }

                depObject = VisualTreeHelper.GetParent(depObject);
            }

            return null;
        }


        private void UpdateSliderPositionAndSize(double baseSliderWidth)
        {
            if (baseSliderWidth <= 0.0)
            {
                return;
            }

            // The width without side margins is the track length; dividing it by the value range
            // gives pixels per value unit.
            double trackLength = baseSliderWidth - SLIDERSIDEMARGIN;
            double totalValueRange = MaxValue - MinValue;

            // A zero or inverted range leaves the previous margin and width in place instead of
            // dividing by zero.
            if (totalValueRange <= 0.0)
            {
                return;
            }

            double ratio = trackLength / totalValueRange;
            double tickFrequencyLeftMargin = TickFrequency * ratio;

            // Writing the property here reruns OnSliderSizePropertiesChanged, which recomputes
            // with the raised value before this call carries on with the same value.
            if (CertainRangeMinValue < MinValue)
            {
                CertainRangeMinValue = MinValue;
            }

            double CertainRangeValue = MaxValue - CertainRangeMinValue;

            // With a 216 px full slider, MinValue 0, MaxValue 100, TickFrequency 5 and
            // CertainRangeMinValue 30: track 200, ratio 2, tick shift 10, left margin 30*2 + 8 -
            // 10 + 0.8 = 58.8, and width 70*2 + 16 = 156.
            double leftMargin = (CertainRangeMinValue - MinValue) * ratio + LEFTPADDING - tickFrequencyLeftMargin + 0.8;
            double certainRangeWidth = CertainRangeValue * ratio + SLIDERSIDEMARGIN;
            CertainRangeSliderMargin = new Thickness(leftMargin, 0, 0, 0);
            CertainRangeSliderWidth = certainRangeWidth;
        }

        /// <summary>
        /// Adds a step only while below MaxValue; with MinValue 0, MaxValue 100, TicksValue 10 and
        /// CurrentValue 90, one click gives 100, after which OnCurrentValueChanged turns
        /// CanPlusValue false and disables the button. The command runs after the value is set.
        /// </summary>
        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            if (MaxValue > CurrentValue)
            {
                CurrentValue = Math.Min(CurrentValue + TicksValue, MaxValue);
                ValueChangedCommand?.Execute();
            }
        }

        /// <summary>
        /// The guard and the clamp use CertainRangeMinValue while the overlay is visible and
        /// MinValue otherwise, matching UpdateButtonStates.
        /// </summary>
        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            double lowerBound = CertainRangeSliderVisible ? CertainRangeMinValue : MinValue;
            if (lowerBound < CurrentValue)
            {
                CurrentValue = Math.Max(CurrentValue - TicksValue, lowerBound);
                ValueChangedCommand?.Execute();
            }
        }

        /// <summary>
        /// Treats a left-button release on a slider's thumb, repeat button or tick bar as the end
        /// of a user change and tells the host, if its command allows execution. Releases
        /// elsewhere, such as on the label or the buttons, are ignored.
        /// </summary>
        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (HasThumbOrRepeatButtonAncestor(e.OriginalSource as DependencyObject))
            {
                if (ValueChangedCommand != null && ValueChangedCommand.CanExecute())
                {
                    ValueChangedCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Receives every bubbled ValueChanged from the sliders, reports off-step movement to the
        /// host and, when no mouse capture is active, replaces the value with the nearest step.
        /// </summary>
        private void Slider_ValueChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isAdjustingSliderValue)
            {
                return;
            }

            // Only sliders count; ValueChanged from any other range control inside the content is
            // ignored.
            if (e.OriginalSource is not Slider slider)
            {
                return;
            }

            // Snapping uses the raising slider's own limits, so a value on the overlay slider is
            // snapped in steps counted from CertainRangeMinValue, not from MinValue.
            if (this.TicksValue > 0)
            {
                var snappedValue = SnapToStep(e.NewValue, slider.Minimum, slider.Maximum, TicksValue);
                // A value already on a step within the tolerance passes through untouched, which
                // also ends the chain started by the snapped write below.
                if (Math.Abs(snappedValue - e.NewValue) > SNAPEPSILON)
                {
                    // The host hears of in-progress movement only when the value really moved.
                    if (e.NewValue != e.OldValue)
                    {
                        if (ValueChangingCommand != null && ValueChangingCommand.CanExecute())
                        {
                            ValueChangingCommand.Execute();
                        }
                    }

                    // While the mouse is captured within the slider, as during a thumb drag, the
                    // raw value is left alone so the thumb follows the pointer; changes made
                    // without a capture are snapped at once.
                    if (!slider.IsMouseCaptureWithin)
                    {
                        _isAdjustingSliderValue = true;

                        CurrentValue = snappedValue;
                        _isAdjustingSliderValue = false;

                        // The host is notified only after the snapped value is in place and the
                        // guard is cleared.
                        if (ValueChangedCommand != null && ValueChangedCommand.CanExecute())
                        {
                            ValueChangedCommand.Execute();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rounds a value to the nearest whole number of steps from minimum and keeps it within the
        /// limits; a non-positive step only clamps.
        /// </summary>
        private double SnapToStep(double value, double minimum, double maximum, double step)
        {
            if (step <= 0)
            {
                return Math.Clamp(value, minimum, maximum);
            }

            // Math.Round sends halves to the even step count: with minimum 0 and step 5, 12.5
            // becomes 10 but 17.5 becomes 20, and 37.3 becomes 35.
            var steppedPosition = Math.Round((value - minimum) / step);
            var snapped = minimum + steppedPosition * step;
            // The clamp keeps a rounded-up final step from passing maximum: with minimum 0,
            // maximum 13 and step 5, the value 13 rounds to 15 and is clamped back to 13.
            return Math.Clamp(snapped, minimum, maximum);
        }

        /// <summary>
        /// Derives the button flags: plus while below MaxValue; minus while above
        /// CertainRangeMinValue when the overlay is visible, otherwise above MinValue. A value
        /// equal to a bound disables the matching button.
        /// </summary>
        private void UpdateButtonStates()
        {
            CanPlusValue = CurrentValue < MaxValue;

            if (CertainRangeSliderVisible)
            {
                CanMinusValue = CurrentValue > CertainRangeMinValue;
            }
            else
            {
                CanMinusValue = CurrentValue > MinValue;
            }
        }
    }
}
