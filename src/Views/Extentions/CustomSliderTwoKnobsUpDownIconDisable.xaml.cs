/*
 * Lays two draggable thumbs over a non-interactive tick slider and keeps LowerValue and UpperValue
 * inside MinValue–MaxValue, snapped to ticks, with lower never above upper. Value and range
 * changes go through the property callbacks into the coerce methods. These write corrected values
 * back with SetCurrentValue and then reposition the thumbs on the canvas. A thumb drag turns pixel
 * movement into a value change and assigns it, which re-enters the same callbacks, and fires the
 * bound commands at start, on each step and at completion. Each repositioning also publishes the
 * thumb centers in main-window coordinates, and the state properties reach the icons through
 * wrapper objects used as their DataContext.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace RoleSettingApp.Views.Extentions
{
    public partial class CustomSliderTwoKnobsUpDownIconDisable : UserControl
    {
        /// <summary>
        /// Matches the 16-unit Width of both thumbs in the markup. Subtracting it from the canvas
        /// width keeps a thumb's left edge between 0 and width − 16, so the thumb never overhangs
        /// the right end.
        /// </summary>
        public const double THUMBWIDTH = 16;
        /// <summary>
        /// Half the thumb width; UpdateThumbAbsolutePositions adds it to a thumb's left edge to get
        /// the thumb's center.
        /// </summary>
        public const double SLIDERMARGIN = 8;
        /// <summary>
        /// Tolerance for the coerce methods' change test and for treating the range as zero. It
        /// stops a coerced value that differs only by rounding noise from being written back and
        /// re-triggering the change callback.
        /// </summary>
        public const double EPSILON = 1e-10;
        public static readonly DependencyProperty CanCurrentValueChangeProperty = DependencyProperty.Register(nameof(CanCurrentValueChange), typeof(bool), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// MinValue and MaxValue both default to 0, so until a real range is set values are left
        /// as they are and the thumbs are not positioned.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnRangePropertyChanged)));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnRangePropertyChanged)));
        /// <summary>
        /// Two-way by default, so a drag pushes the value back to a bound source. The callback
        /// coerces and repositions on every change.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register(nameof(LowerValue), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnLowerValueChanged)));
        public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register(nameof(UpperValue), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnUpperValueChanged)));
        /// <summary>
        /// Accepts any object; the callback forwards it to the matching icon through that icon's
        /// wrapper.
        /// </summary>
        public static readonly DependencyProperty LowerStateProperty = DependencyProperty.Register(nameof(LowerState), typeof(object), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnLowerStateChanged)));
        public static readonly DependencyProperty UpperStateProperty = DependencyProperty.Register(nameof(UpperState), typeof(object), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnUpperStateChanged)));
        public static readonly DependencyProperty MinIconProperty = DependencyProperty.Register(nameof(MinIcon), typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty MaxIconProperty = DependencyProperty.Register(nameof(MaxIcon), typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty UpperIconProperty = DependencyProperty.Register(nameof(UpperIcon), typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty LowerIconProperty = DependencyProperty.Register(nameof(LowerIcon), typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Used for snapping only when TicksValue is not positive. It also drives the tick marks on
        /// TickSlider through the markup binding.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register(nameof(TickFrequency), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(10.0));
        /// <summary>
        /// Registered without metadata, so it defaults to 0 and snapping falls back to
        /// TickFrequency.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty = DependencyProperty.Register(nameof(TicksValue), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable));
        public static readonly DependencyProperty IsLinkedRoleProperty = DependencyProperty.Register(nameof(IsLinkedRole), typeof(bool), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty IsFollowerRoleProperty = DependencyProperty.Register(nameof(IsFollowerRole), typeof(bool), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// ValueChangingCommand runs on each drag step and ValueChangedCommand once at drag end,
        /// both only when CanExecute is true. The drag start and completion commands run without
        /// that check.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIconDisable));
        public static readonly DependencyProperty ValueChangingCommandProperty = DependencyProperty.Register(nameof(ValueChangingCommand), typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIconDisable));
        public static readonly DependencyProperty DragStartedCommandProperty = DependencyProperty.Register(nameof(DragStartedCommand), typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIconDisable));
        public static readonly DependencyProperty DragCompletedCommandProperty = DependencyProperty.Register(nameof(DragCompletedCommand), typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIconDisable));
        /// <summary>
        /// Created on first use by the icon update methods and kept afterwards; each becomes the
        /// DataContext of its icon element.
        /// </summary>
        private IconStateWrapper _lowerIconWrapper;
        private IconStateWrapper _upperIconWrapper;
        /// <summary>
        /// Only this class can set these values, through the keys, while bindings elsewhere can
        /// still read them.
        /// </summary>
        private static readonly DependencyPropertyKey LowerThumbXPropertyKey = DependencyProperty.RegisterReadOnly(nameof(LowerThumbX), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(0.0));
        private static readonly DependencyPropertyKey UpperThumbXPropertyKey = DependencyProperty.RegisterReadOnly(nameof(UpperThumbX), typeof(double), typeof(CustomSliderTwoKnobsUpDownIconDisable), new FrameworkPropertyMetadata(0.0));
        private static readonly DependencyProperty LowerThumbXProperty = LowerThumbXPropertyKey.DependencyProperty;
        private static readonly DependencyProperty UpperThumbXProperty = UpperThumbXPropertyKey.DependencyProperty;

        public CustomSliderTwoKnobsUpDownIconDisable()
        {
            InitializeComponent();

            // Thumb layout and icon contexts are refreshed again on Loaded, because callbacks that
            // ran earlier may have found a zero canvas width or no icon yet.
            this.Loaded += CustomSliderTwoKnobsUpDownIconDisable_Loaded;
        }

        public double LowerThumbX
        {
            get { return (double)GetValue(LowerThumbXProperty); }
            private set { SetValue(LowerThumbXPropertyKey, value); }
        }

        public double UpperThumbX
        {
            get { return (double)GetValue(UpperThumbXProperty); }
            private set { SetValue(UpperThumbXPropertyKey, value); }
        }

        public bool CanCurrentValueChange
        {
            get { return (bool)GetValue(CanCurrentValueChangeProperty); }
            set { SetValue(CanCurrentValueChangeProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set { SetValue(LowerValueProperty, value); }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set { SetValue(UpperValueProperty, value); }
        }

        public UIElement MinIcon
        {
            get { return (UIElement)GetValue(MinIconProperty); }
            set { SetValue(MinIconProperty, value); }
        }

        public UIElement MaxIcon
        {
            get { return (UIElement)GetValue(MaxIconProperty); }
            set { SetValue(MaxIconProperty, value); }
        }

        public UIElement UpperIcon
        {
            get { return (UIElement)GetValue(UpperIconProperty); }
            set { SetValue(UpperIconProperty, value); }
        }

        public UIElement LowerIcon
        {
            get { return (UIElement)GetValue(LowerIconProperty); }
            set { SetValue(LowerIconProperty, value); }
        }

        public object LowerState
        {
            get { return GetValue(LowerStateProperty); }
            set { SetValue(LowerStateProperty, value); }
        }

        public object UpperState
        {
            get { return GetValue(UpperStateProperty); }
            set { SetValue(UpperStateProperty, value); }
        }

        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        public double TicksValue
        {
            get { return (double)GetValue(TicksValueProperty); }
            set { SetValue(TicksValueProperty, value); }
        }

        public bool IsLinkedRole
        {
            get { return (bool)GetValue(IsLinkedRoleProperty); }
            set { SetValue(IsLinkedRoleProperty, value); }
        }

        public bool IsFollowerRole
        {
            get { return (bool)GetValue(IsFollowerRoleProperty); }
            set { SetValue(IsFollowerRoleProperty, value); }
        }

        public DelegateCommand ValueChangedCommand
        {
            get { return (DelegateCommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }

        public DelegateCommand ValueChangingCommand
        {
            get { return (DelegateCommand)GetValue(ValueChangingCommandProperty); }
            set { SetValue(ValueChangingCommandProperty, value); }
        }

        public DelegateCommand DragStartedCommand
        {
            get { return (DelegateCommand)GetValue(DragStartedCommandProperty); }
            set { SetValue(DragStartedCommandProperty, value); }
        }

        public DelegateCommand DragCompletedCommand
        {
            get { return (DelegateCommand)GetValue(DragCompletedCommandProperty); }
            set { SetValue(DragCompletedCommandProperty, value); }
        }

        /// <summary>
        /// Returns the thumb for the two names listed; any other string, null included, yields
        /// null.
        /// </summary>
        public Thumb GetThumb(string thumbName)
        {
            switch (thumbName)
            {
                case "LowerThumb":
                    return LowerThumb;
                case "UpperThumb":
                    return UpperThumb;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Coerces lower before upper, so the upper check compares against the already-corrected
        /// lower value. Example: MaxValue going from 100 to 50 with values 30 and 80 leaves lower
        /// at 30 and moves upper to 50.
        /// </summary>
        private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIconDisable slider)
            {
                slider.CoerceLowerValue();
                slider.CoerceUpperValue();
                slider.UpdateThumbPositions();
            }
        }

        /// <summary>
        /// Writing a coerced value from here re-enters this callback once more. The second pass
        /// finds nothing beyond EPSILON to change and stops.
        /// </summary>
        private static void OnLowerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIconDisable slider)
            {
                slider.CoerceLowerValue();
                slider.UpdateThumbPositions();
            }
        }

        private static void OnUpperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIconDisable slider)
            {
                slider.CoerceUpperValue();
                slider.UpdateThumbPositions();
            }
        }

        /// <summary>
        /// A null state leaves the icon on its previous state, since the update methods skip null.
        /// </summary>
        private static void OnLowerStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIconDisable slider)
            {
                slider.UpdateLowerIconDataContext();
            }
        }

        private static void OnUpperStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIconDisable slider)
            {
                slider.UpdateUpperIconDataContext();
            }
        }

        /// <summary>
        /// ActualWidth is often 0 before the first layout pass. UpdateThumbPositions then returns
        /// early, and SliderCanvas_SizeChanged places the thumbs once the canvas has a size.
        /// </summary>
        private void CustomSliderTwoKnobsUpDownIconDisable_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateThumbPositions();
            UpdateIconDataContexts();
        }

        private void UpdateIconDataContexts()
        {
            UpdateLowerIconDataContext();
            UpdateUpperIconDataContext();
        }

        /// <summary>
        /// Does nothing until LowerIcon is a FrameworkElement and LowerState is non-null. The
        /// wrapper is created and assigned as DataContext only on the first such call; later calls
        /// only update CurrentState on the existing wrapper.
        /// </summary>
        private void UpdateLowerIconDataContext()
        {
            if (LowerIcon is FrameworkElement element && LowerState != null)
            {
                if (_lowerIconWrapper == null)
                {
                    _lowerIconWrapper = new IconStateWrapper();
                    element.DataContext = _lowerIconWrapper;
                }
                _lowerIconWrapper.CurrentState = LowerState;
            }
        }

        /// <summary>
        /// Same steps as the lower icon, using UpperIcon, UpperState and its own wrapper.
        /// </summary>
        private void UpdateUpperIconDataContext()
        {
            if (UpperIcon is FrameworkElement element && UpperState != null)
            {
                if (_upperIconWrapper == null)
                {
                    _upperIconWrapper = new IconStateWrapper();
                    element.DataContext = _upperIconWrapper;
                }
                _upperIconWrapper.CurrentState = UpperState;
            }
        }

        /// <summary>
        /// Prefers a positive TicksValue and falls back to TickFrequency; if neither is positive
        /// the value passes through unchanged. Ticks count from MinValue, not from 0. Example:
        /// MinValue 0, step 10, value 37 gives 3.7, which rounds to 4, so the result is 40.
        /// </summary>
        private double SnapToTick(double value)
        {
            double effectiveTicksValue = TicksValue > 0 ? TicksValue : TickFrequency;
            if (effectiveTicksValue <= 0)
            {
                return value;
            }

            // Math.Round rounds halves to the even integer by default, so with step 10 a value of
            // 25 snaps to 20 while 35 snaps to 40.
            var ticksPosition = Math.Round((value - MinValue) / effectiveTicksValue);
            var snappedValue = MinValue + (ticksPosition * effectiveTicksValue);
            // The clamp matters when the range is not a whole number of steps: MinValue 0,
            // MaxValue 95, step 10, value 94 rounds to 100 and is pulled back to 95.
            return Math.Max(MinValue, Math.Min(MaxValue, snappedValue));
        }

        /// <summary>
        /// Order is clamp, snap, then cap at UpperValue, so ordering wins over snapping. With
        /// UpperValue 42 (off-tick) and LowerValue 47, lower snaps to 50 and is then cut to 42.
        /// </summary>
        private void CoerceLowerValue()
        {
            var coercedValue = LowerValue;
            coercedValue = Math.Max(MinValue, Math.Min(MaxValue, coercedValue));
            coercedValue = SnapToTick(coercedValue);
            coercedValue = Math.Min(coercedValue, Math.Max(MinValue, UpperValue));
            if (MaxValue - MinValue > EPSILON && Math.Abs(coercedValue - LowerValue) > EPSILON)
            {
                // SetCurrentValue changes the effective value without replacing a binding or local
                // value on the property, so a bound source keeps its binding.
                SetCurrentValue(LowerValueProperty, coercedValue);
            }
        }

        /// <summary>
        /// Mirrors CoerceLowerValue but raises the result to LowerValue instead of capping it. When
        /// the two values conflict, upper is pushed up to lower.
        /// </summary>
        private void CoerceUpperValue()
        {
            var coercedValue = UpperValue;
            coercedValue = Math.Max(MinValue, Math.Min(MaxValue, coercedValue));
            coercedValue = SnapToTick(coercedValue);
            coercedValue = Math.Max(coercedValue, LowerValue);
            if (MaxValue - MinValue > EPSILON && Math.Abs(coercedValue - UpperValue) > EPSILON)
            {
                SetCurrentValue(UpperValueProperty, coercedValue);
            }
        }

        private void LowerThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            DragStartedCommand?.Execute();
        }

        /// <summary>
        /// Converts pixel movement to a value change using the full canvas width: with width 200
        /// and range 0–100, a 4-pixel move adds 2. The result is clamped between MinValue and
        /// UpperValue. Assigning LowerValue runs OnLowerValueChanged, which snaps the value to a
        /// tick and repositions the thumbs.
        /// </summary>
        private void LowerThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Skips drags before layout, which would otherwise divide by zero below.
            if (SliderCanvas.ActualWidth == 0)
                return;

            double rangeDiff = MaxValue - MinValue;
            // A zero or inverted range makes the drag do nothing.
            if (rangeDiff <= 0)
                return;

            double valueChange = e.HorizontalChange * rangeDiff / SliderCanvas.ActualWidth;
            double newValue = LowerValue + valueChange;

            newValue = Math.Max(MinValue, Math.Min(newValue, UpperValue));
            LowerValue = newValue;
            UpdateThumbPositions();

            if (ValueChangingCommand?.CanExecute() ?? false)
            {
                ValueChangingCommand.Execute();
            }

            // When the knobs meet after a lower drag, the lower thumb is drawn on top, so it is
            // the one hit by the next press at that spot.
            if (Math.Abs(LowerValue - UpperValue) < 0.01)
            {
                Panel.SetZIndex(LowerThumb, 1);
                Panel.SetZIndex(UpperThumb, 0);
            }
        }

        /// <summary>
        /// The changed command fires once per drag, at release, and only if CanExecute allows it.
        /// DragCompletedCommand follows unconditionally.
        /// </summary>
        private void LowerThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ValueChangedCommand?.CanExecute() ?? false)
            {
                ValueChangedCommand.Execute();
            }
            DragCompletedCommand?.Execute();
        }

        private void UpperThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            DragStartedCommand?.Execute();
        }

        /// <summary>
        /// Same conversion as the lower drag, but clamped between LowerValue and MaxValue and
        /// assigned to UpperValue.
        /// </summary>
        private void UpperThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (SliderCanvas.ActualWidth == 0)
                return;

            double rangeDiff = MaxValue - MinValue;
            if (rangeDiff <= 0)
                return;

            double valueChange = e.HorizontalChange * rangeDiff / SliderCanvas.ActualWidth;
            double newValue = UpperValue + valueChange;

            newValue = Math.Max(LowerValue, Math.Min(newValue, MaxValue));
            UpperValue = newValue;
            UpdateThumbPositions();

            if (ValueChangingCommand?.CanExecute() ?? false)
            {
                ValueChangingCommand.Execute();
            }

            // Once the upper knob is more than 0.01 above the lower one, the upper thumb goes back
            // on top.
            if (LowerValue < UpperValue - 0.01)
            {
                Panel.SetZIndex(LowerThumb, 0);
                Panel.SetZIndex(UpperThumb, 1);
            }
        }

        private void UpperThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ValueChangedCommand?.CanExecute() ?? false)
            {
                ValueChangedCommand.Execute();
            }
            DragCompletedCommand?.Execute();
        }

        /// <summary>
        /// Returns early before the named elements exist, before layout gives the canvas a width,
        /// or when the range is zero. In those cases the thumbs keep their last positions.
        /// </summary>
        private void UpdateThumbPositions()
        {
            if (SliderCanvas == null || LowerThumb == null || UpperThumb == null)
                return;

            double canvasWidth = SliderCanvas.ActualWidth;
            if (canvasWidth <= 0 || double.IsNaN(canvasWidth))
                return;

            double rangeDiff = MaxValue - MinValue;
            if (Math.Abs(rangeDiff) < EPSILON)
                return;

            // Left edges run from 0 to canvasWidth − THUMBWIDTH.
            double effectiveWidth = canvasWidth - THUMBWIDTH;

            // The two SLIDERMARGIN terms cancel, so the left edge is the value's fraction of the
            // range times effectiveWidth. Example: canvas 216, range 0–100, LowerValue 25 gives
            // 0.25 × 200 = 50.
            double lowerCoerceValue = SLIDERMARGIN + ((LowerValue - MinValue) / rangeDiff) * effectiveWidth - SLIDERMARGIN;
            double upperCoerceValue = SLIDERMARGIN + ((UpperValue - MinValue) / rangeDiff) * effectiveWidth - SLIDERMARGIN;

            Canvas.SetLeft(LowerThumb, lowerCoerceValue);
            Canvas.SetLeft(UpperThumb, upperCoerceValue);

            // With both knobs stacked at MaxValue only the lower one can move (left), so it goes
            // on top. Stacked at MinValue only the upper one can move (right), so it goes on top.
            // Stacked anywhere between, the current order is kept.
            if (Math.Abs(LowerValue - UpperValue) < 0.01)
            {
                if (Math.Abs(LowerValue - MaxValue) < 0.01)
                {
                    Panel.SetZIndex(LowerThumb, 1);
                    Panel.SetZIndex(UpperThumb, 0);
                }
                else if (Math.Abs(LowerValue - MinValue) < 0.01)
                {
                    Panel.SetZIndex(LowerThumb, 0);
                    Panel.SetZIndex(UpperThumb, 1);
                }
            }

            // Runs after Canvas.SetLeft so the published coordinates use the new left edges.
            UpdateThumbAbsolutePositions();
        }

        /// <summary>
        /// Adds SLIDERMARGIN to each left edge to get the thumb center, maps that point from canvas
        /// to main-window coordinates, and stores the X values. Any exception from the transform is
        /// swallowed and leaves both properties at their previous values.
        /// </summary>
        private void UpdateThumbAbsolutePositions()
        {
            if (LowerThumb == null || UpperThumb == null || SliderCanvas == null)
                return;

            try
            {
                double lowerThumbLeft = Canvas.GetLeft(LowerThumb) + SLIDERMARGIN;
                double upperThumbLeft = Canvas.GetLeft(UpperThumb) + SLIDERMARGIN;

                // メインウィンドウ上の位置を計算。
                Point lowerThumbPosition = SliderCanvas.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(lowerThumbLeft, 0));
                Point upperThumbPosition = SliderCanvas.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(upperThumbLeft, 0));

                // それぞれのXプロパティを更新。
                LowerThumbX = lowerThumbPosition.X;
                UpperThumbX = upperThumbPosition.X;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps the thumbs proportional when the canvas is resized, and places them for the first
        /// time once layout gives the canvas a width.
        /// </summary>
        private void SliderCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThumbPositions();
        }
    }
}
