/*
 * Implements a two-knob range slider: two thumbs on a canvas pick LowerValue and UpperValue
 * between MinValue and MaxValue, kept in order and snapped to a tick step. Changes from bindings,
 * range edits and drags all pass through property callbacks that queue a coercion of the values
 * and recompute thumb positions, so the drag handlers only turn pixels into a value and assign it.
 * Positioning needs a laid-out canvas, so it also runs on Loaded and whenever the canvas changes
 * size. Each positioning pass also publishes the thumb centres in main-window coordinates. Each
 * knob's state object reaches its icon through a wrapper set as the icon's DataContext. Bound
 * commands report drag start, live changes and drag end.
 */
using Prism.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace RoleSettingApp.Views.Extentions
{
    public partial class CustomSliderTwoKnobsUpDownIcon : UserControl
    {
        /// <summary>
        /// Thumb width in pixels; the position math subtracts this width from the canvas width so a
        /// knob at either end stays fully inside the canvas.
        /// </summary>
        public const double THUMBWIDTH = 16;

        /// <summary>
        /// Half the thumb width; adding it to a thumb's Canvas.Left gives that knob's centre.
        /// </summary>
        public const double SLIDERMARGIN = 8;

        /// <summary>
        /// Tolerance for treating two doubles as equal in coercion and in the zero-range check.
        /// </summary>
        public const double EPSILON = 1e-10;

        /// <summary>
        /// Created on the first state update that finds a lower icon, then reused, so the icon's
        /// DataContext is set once and later states only change CurrentState.
        /// </summary>
        private IconStateWrapper _lowerIconWrapper;

        /// <summary>
        /// Same role as the lower wrapper, for the upper icon.
        /// </summary>
        private IconStateWrapper _upperIconWrapper;

        /// <summary>
        /// Set while a coercion pass is queued, so several property changes in one pass share it.
        /// </summary>
        private bool _coercionPending;

        public static readonly DependencyProperty CanCurrentValueChangeProperty =
            DependencyProperty.Register("CanCurrentValueChange", typeof(bool), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// MinValue and MaxValue both default to 0, a zero-width range: thumb layout and dragging
        /// do nothing until a real range is set.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(0.0, OnRangePropertyChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(0.0, OnRangePropertyChanged));

        /// <summary>
        /// Binds two-way by default, so drags and coercion flow back to the bound source without an
        /// explicit Mode.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLowerValueChanged));

        public static readonly DependencyProperty UpperValueProperty =
            DependencyProperty.Register("UpperValue", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnUpperValueChanged));

        public static readonly DependencyProperty LowerStateProperty =
            DependencyProperty.Register("LowerState", typeof(object), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(null, OnLowerStateChanged));

        public static readonly DependencyProperty UpperStateProperty =
            DependencyProperty.Register("UpperState", typeof(object), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(null, OnUpperStateChanged));

        public static readonly DependencyProperty MinIconProperty =
            DependencyProperty.Register("MinIcon", typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty MaxIconProperty =
            DependencyProperty.Register("MaxIcon", typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty UpperIconProperty =
            DependencyProperty.Register("UpperIcon", typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty LowerIconProperty =
            DependencyProperty.Register("LowerIcon", typeof(UIElement), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty TickFrequencyProperty =
            DependencyProperty.Register("TickFrequency", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(10.0));

        /// <summary>
        /// No default is registered, so this starts at 0 and SnapToTick falls back to TickFrequency
        /// until a positive step is set here.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty =
            DependencyProperty.Register("TicksValue", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon));

        public static readonly DependencyProperty IsLinkedRoleProperty =
            DependencyProperty.Register("IsLinkedRole", typeof(bool), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsFollowerRoleProperty =
            DependencyProperty.Register("IsFollowerRole", typeof(bool), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The four commands are Prism DelegateCommands run with no parameter; each may be left
        /// unset.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty =
            DependencyProperty.Register("ValueChangedCommand", typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIcon));

        public static readonly DependencyProperty ValueChangingCommandProperty =
            DependencyProperty.Register("ValueChangingCommand", typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIcon));

        public static readonly DependencyProperty DragStartedCommandProperty =
            DependencyProperty.Register("DragStartedCommand", typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIcon));

        public static readonly DependencyProperty DragCompletedCommandProperty =
            DependencyProperty.Register("DragCompletedCommand", typeof(DelegateCommand), typeof(CustomSliderTwoKnobsUpDownIcon));

        /// <summary>
        /// Read-only to callers; only UpdateThumbAbsolutePositions writes these, through the
        /// private keys.
        /// </summary>
        private static readonly DependencyPropertyKey LowerThumbXPropertyKey =
            DependencyProperty.RegisterReadOnly("LowerThumbX", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(0.0));

        private static readonly DependencyPropertyKey UpperThumbXPropertyKey =
            DependencyProperty.RegisterReadOnly("UpperThumbX", typeof(double), typeof(CustomSliderTwoKnobsUpDownIcon),
                new FrameworkPropertyMetadata(0.0));

        private static readonly DependencyProperty LowerThumbXProperty = LowerThumbXPropertyKey.DependencyProperty;

        private static readonly DependencyProperty UpperThumbXProperty = UpperThumbXPropertyKey.DependencyProperty;

        public double LowerThumbX
        {
            get
            {
                return (double)GetValue(LowerThumbXProperty);
            }
            private set
            {
                SetValue(LowerThumbXPropertyKey, value);
            }
        }

        public double UpperThumbX
        {
            get
            {
                return (double)GetValue(UpperThumbXProperty);
            }
            private set
            {
                SetValue(UpperThumbXPropertyKey, value);
            }
        }

        public bool CanCurrentValueChange
        {
            get
            {
                return (bool)GetValue(CanCurrentValueChangeProperty);
            }
            set
            {
                SetValue(CanCurrentValueChangeProperty, value);
            }
        }

        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        public double LowerValue
        {
            get
            {
                return (double)GetValue(LowerValueProperty);
            }
            set
            {
                SetValue(LowerValueProperty, value);
            }
        }

        public double UpperValue
        {
            get
            {
                return (double)GetValue(UpperValueProperty);
            }
            set
            {
                SetValue(UpperValueProperty, value);
            }
        }

        public UIElement MinIcon
        {
            get
            {
                return (UIElement)GetValue(MinIconProperty);
            }
            set
            {
                SetValue(MinIconProperty, value);
            }
        }

        public UIElement MaxIcon
        {
            get
            {
                return (UIElement)GetValue(MaxIconProperty);
            }
            set
            {
                SetValue(MaxIconProperty, value);
            }
        }

        public UIElement UpperIcon
        {
            get
            {
                return (UIElement)GetValue(UpperIconProperty);
            }
            set
            {
                SetValue(UpperIconProperty, value);
            }
        }

        public UIElement LowerIcon
        {
            get
            {
                return (UIElement)GetValue(LowerIconProperty);
            }
            set
            {
                SetValue(LowerIconProperty, value);
            }
        }

        public object LowerState
        {
            get
            {
                return GetValue(LowerStateProperty);
            }
            set
            {
                SetValue(LowerStateProperty, value);
            }
        }

        public object UpperState
        {
            get
            {
                return GetValue(UpperStateProperty);
            }
            set
            {
                SetValue(UpperStateProperty, value);
            }
        }

        public double TickFrequency
        {
            get
            {
                return (double)GetValue(TickFrequencyProperty);
            }
            set
            {
                SetValue(TickFrequencyProperty, value);
            }
        }

        public double TicksValue
        {
            get
            {
                return (double)GetValue(TicksValueProperty);
            }
            set
            {
                SetValue(TicksValueProperty, value);
            }
        }

        public bool IsLinkedRole
        {
            get
            {
                return (bool)GetValue(IsLinkedRoleProperty);
            }
            set
            {
                SetValue(IsLinkedRoleProperty, value);
            }
        }

        public bool IsFollowerRole
        {
            get
            {
                return (bool)GetValue(IsFollowerRoleProperty);
            }
            set
            {
                SetValue(IsFollowerRoleProperty, value);
            }
        }

        public DelegateCommand ValueChangedCommand
        {
            get
            {
                return (DelegateCommand)GetValue(ValueChangedCommandProperty);
            }
            set
            {
                SetValue(ValueChangedCommandProperty, value);
            }
        }

        public DelegateCommand ValueChangingCommand
        {
            get
            {
                return (DelegateCommand)GetValue(ValueChangingCommandProperty);
            }
            set
            {
                SetValue(ValueChangingCommandProperty, value);
            }
        }

        public DelegateCommand DragStartedCommand
        {
            get
            {
                return (DelegateCommand)GetValue(DragStartedCommandProperty);
            }
            set
            {
                SetValue(DragStartedCommandProperty, value);
            }
        }

        public DelegateCommand DragCompletedCommand
        {
            get
            {
                return (DelegateCommand)GetValue(DragCompletedCommandProperty);
            }
            set
            {
                SetValue(DragCompletedCommandProperty, value);
            }
        }

        public CustomSliderTwoKnobsUpDownIcon()
        {
            InitializeComponent();
            // The canvas has no width yet in the constructor, so the first positioning waits for
            // Loaded, and later ones follow SizeChanged.
            Loaded += CustomSliderTwoKnobsUpDownIcon_Loaded;
        }

        /// <summary>
        /// Maps a part name to its thumb; any other name, null included, gives null.
        /// </summary>
        public Thumb GetThumb(string thumbName)
        {
            return thumbName switch
            {
                "LowerThumb" => LowerThumb, 
                "UpperThumb" => UpperThumb, 
                _ => null, 
            };
        }

        /// <summary>
        /// Queues a re-coercion of both values against the new range, lower first, so the upper
        /// floor compares with the already corrected lower value.
        /// </summary>
        private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIcon customSliderTwoKnobsUpDownIcon)
            {
                customSliderTwoKnobsUpDownIcon.ScheduleCoercion();
                customSliderTwoKnobsUpDownIcon.UpdateThumbPositions();
            }
        }

        /// <summary>
        /// Runs for every LowerValue change, from bindings and drags alike; the queued coercion
        /// runs once pending bindings have settled, and may set the property again, which re-enters
        /// here once and then settles because the value no longer moves.
        /// </summary>
        private static void OnLowerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIcon customSliderTwoKnobsUpDownIcon)
            {
                customSliderTwoKnobsUpDownIcon.ScheduleCoercion();
                customSliderTwoKnobsUpDownIcon.UpdateThumbPositions();
            }
        }

        private static void OnUpperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIcon customSliderTwoKnobsUpDownIcon)
            {
                customSliderTwoKnobsUpDownIcon.ScheduleCoercion();
                customSliderTwoKnobsUpDownIcon.UpdateThumbPositions();
            }
        }

        /// <summary>
        /// A new state object is pushed into the icon's wrapper so the icon's bindings pick it up.
        /// </summary>
        private static void OnLowerStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIcon customSliderTwoKnobsUpDownIcon)
            {
                customSliderTwoKnobsUpDownIcon.UpdateLowerIconDataContext();
            }
        }

        private static void OnUpperStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderTwoKnobsUpDownIcon customSliderTwoKnobsUpDownIcon)
            {
                customSliderTwoKnobsUpDownIcon.UpdateUpperIconDataContext();
            }
        }

        /// <summary>
        /// Repeats positioning and icon setup once the control is in the tree: the canvas now has a
        /// width, and icons assigned after their state get their DataContext here, since the icon
        /// properties have no change callback.
        /// </summary>
        private void CustomSliderTwoKnobsUpDownIcon_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateThumbPositions();
            UpdateIconDataContexts();
        }

        /// <summary>
        /// Queues one coercion of both values after the bindings of the current pass have been
        /// applied, so values are compared with the final range and partner value.
        /// </summary>
        private void ScheduleCoercion()
        {
            if (_coercionPending)
            {
                return;
            }
            _coercionPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                _coercionPending = false;
                CoerceLowerValue();
                CoerceUpperValue();
                UpdateThumbPositions();
            }));
        }

        private void UpdateIconDataContexts()
        {
            UpdateLowerIconDataContext();
            UpdateUpperIconDataContext();
        }

        /// <summary>
        /// Does nothing until LowerIcon is a FrameworkElement and LowerState is non-null; a later
        /// null state leaves the wrapper holding its previous state.
        /// </summary>
        private void UpdateLowerIconDataContext()
        {
            if (LowerIcon is FrameworkElement frameworkElement && LowerState != null)
            {
                if (_lowerIconWrapper == null)
                {
                    _lowerIconWrapper = new IconStateWrapper();
                    frameworkElement.DataContext = _lowerIconWrapper;
                }
                _lowerIconWrapper.CurrentState = LowerState;
            }
        }

        private void UpdateUpperIconDataContext()
        {
            if (UpperIcon is FrameworkElement frameworkElement && UpperState != null)
            {
                if (_upperIconWrapper == null)
                {
                    _upperIconWrapper = new IconStateWrapper();
                    frameworkElement.DataContext = _upperIconWrapper;
                }
                _upperIconWrapper.CurrentState = UpperState;
            }
        }

        /// <summary>
        /// Rounds the value to the nearest whole number of steps counted from MinValue, then clamps
        /// it to the range. The step is TicksValue when positive, else TickFrequency; a step of
        /// zero or less turns snapping off. Example: Min 0, step 10, value 23 gives round(2.3) = 2,
        /// so 20. Math.Round sends halves to the even number, so 25 gives 20 while 35 gives 40.
        /// </summary>
        private double SnapToTick(double value)
        {
            double step = ((TicksValue > 0.0) ? TicksValue : TickFrequency);
            if (step <= 0.0)
            {
                return value;
            }
            double stepCount = Math.Round((value - MinValue) / step);
            double snappedValue = MinValue + stepCount * step;
            // The clamp is needed because rounding can step past MaxValue: Max 95, step 10, value
            // 95 gives round(9.5) = 10, so 100, which is returned as 95.
            return Math.Max(MinValue, Math.Min(MaxValue, snappedValue));
        }

        /// <summary>
        /// Order matters: clamp to the range, snap, then cap at UpperValue so the knobs never
        /// cross. Example: range 0 to 100, step 10, Upper 40, Lower 47 snaps to 50 and is then
        /// capped to 40.
        /// </summary>
        private void CoerceLowerValue()
        {
            double value = LowerValue;
            value = Math.Max(MinValue, Math.Min(MaxValue, value));
            value = SnapToTick(value);
            value = Math.Min(value, Math.Max(UpperValue, MinValue));
            // Writing only on a real difference keeps the re-entrant value callback from looping;
            // SetCurrentValue changes the value without replacing a binding on the property.
            if (Math.Abs(value - LowerValue) > EPSILON)
            {
                SetCurrentValue(LowerValueProperty, value);
            }
        }

        /// <summary>
        /// Mirrors CoerceLowerValue, but the final step floors the value at LowerValue instead of
        /// capping it.
        /// </summary>
        private void CoerceUpperValue()
        {
            double value = UpperValue;
            value = Math.Max(MinValue, Math.Min(MaxValue, value));
            value = SnapToTick(value);
            value = Math.Max(value, LowerValue);
            if (Math.Abs(value - UpperValue) > EPSILON)
            {
                SetCurrentValue(UpperValueProperty, value);
            }
        }

        /// <summary>
        /// DragStartedCommand runs without a CanExecute check, unlike the value commands.
        /// </summary>
        private void LowerThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            DragStartedCommand?.Execute();
        }

        /// <summary>
        /// Scales the pixel change by range over canvas width: width 200 and range 100 make a 10 px
        /// drag add 5. The sum is held between MinValue and UpperValue, and the assignment runs
        /// OnLowerValueChanged, which snaps and repositions.
        /// </summary>
        private void LowerThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Before layout the width is 0, and dividing by it would give a value that is not
            // finite.
            if (SliderCanvas.ActualWidth == 0.0)
            {
                return;
            }
            double range = MaxValue - MinValue;
            if (range <= 0.0)
            {
                return;
            }
            double valueChange = e.HorizontalChange * range / SliderCanvas.ActualWidth;
            double newValue = LowerValue + valueChange;
            newValue = Math.Max(MinValue, Math.Min(newValue, UpperValue));
            LowerValue = newValue;
            UpdateThumbPositions();
            // Fires on every delta, after the callbacks have queued the coercion and moved the
            // thumbs.
            if (ValueChangingCommand?.CanExecute() ?? false)
            {
                ValueChangingCommand.Execute();
            }
            // When the knobs meet, the lower one goes on top so it stays grabbable and can be
            // pulled back down instead of being hidden under the upper knob.
            if (Math.Abs(LowerValue - UpperValue) < 0.01)
            {
                Panel.SetZIndex(LowerThumb, 1);
                Panel.SetZIndex(UpperThumb, 0);
            }
        }

        /// <summary>
        /// ValueChangedCommand, when allowed, runs before DragCompletedCommand, so the change is
        /// reported before the drag end.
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
        /// Same pixel-to-value conversion as the lower drag, held between LowerValue and MaxValue
        /// instead.
        /// </summary>
        private void UpperThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (SliderCanvas.ActualWidth == 0.0)
            {
                return;
            }
            double range = MaxValue - MinValue;
            if (range <= 0.0)
            {
                return;
            }
            double valueChange = e.HorizontalChange * range / SliderCanvas.ActualWidth;
            double newValue = UpperValue + valueChange;
            newValue = Math.Max(LowerValue, Math.Min(newValue, MaxValue));
            UpperValue = newValue;
            UpdateThumbPositions();
            if (ValueChangingCommand?.CanExecute() ?? false)
            {
                ValueChangingCommand.Execute();
            }
            // The upper knob takes the top again only once the knobs are more than 0.01 apart;
            // while they still overlap, the existing order is kept.
            if (LowerValue < UpperValue - 0.01)
            {
                Panel.SetZIndex(LowerThumb, 0);
                Panel.SetZIndex(UpperThumb, 1);
            }
        }

        /// <summary>
        /// Same command order as the lower knob's drag end.
        /// </summary>
        private void UpperThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (ValueChangedCommand?.CanExecute() ?? false)
            {
                ValueChangedCommand.Execute();
            }
            DragCompletedCommand?.Execute();
        }

        /// <summary>
        /// Places each thumb's left edge at its value's fraction of the canvas width minus the
        /// thumb width; the +8 and -8 cancel, so a knob's centre runs from 8 px to width - 8 px.
        /// Example: width 216, range 0 to 100, LowerValue 25 gives usable width 200, Left 50 and
        /// centre 58.
        /// </summary>
        private void UpdateThumbPositions()
        {
            if (SliderCanvas == null || LowerThumb == null || UpperThumb == null)
            {
                return;
            }
            double actualWidth = SliderCanvas.ActualWidth;
            if (actualWidth <= 0.0 || double.IsNaN(actualWidth))
            {
                return;
            }
            double range = MaxValue - MinValue;
            // A zero range would divide by zero, so the thumbs stay where they were.
            if (Math.Abs(range) < EPSILON)
            {
                return;
            }
            double trackWidth = actualWidth - THUMBWIDTH;
            double lowerLeft = SLIDERMARGIN + (LowerValue - MinValue) / range * trackWidth - SLIDERMARGIN;
            double upperLeft = SLIDERMARGIN + (UpperValue - MinValue) / range * trackWidth - SLIDERMARGIN;
            Canvas.SetLeft(LowerThumb, lowerLeft);
            Canvas.SetLeft(UpperThumb, upperLeft);
            // When the knobs coincide at an end, the one that can still move goes on top. At
            // MaxValue only the lower knob can move (left), and at MinValue only the upper knob
            // can move (right). Between the ends the current order is kept.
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
            // Runs after every repositioning so LowerThumbX and UpperThumbX follow the knobs.
            UpdateThumbAbsolutePositions();
        }

        /// <summary>
        /// Publishes each knob's centre (Left + 8) as an x coordinate relative to the application's
        /// main window.
        /// </summary>
        private void UpdateThumbAbsolutePositions()
        {
            if (LowerThumb == null || UpperThumb == null || SliderCanvas == null)
            {
                return;
            }
            // TransformToAncestor throws when the main window is not an ancestor of the canvas, as
            // in another window or before the tree is connected; any failure leaves the previous X
            // values as they were.
            try
            {
                double lowerLeft = Canvas.GetLeft(LowerThumb);
                double upperLeft = Canvas.GetLeft(UpperThumb);
                double lowerCentre = lowerLeft + SLIDERMARGIN;
                double upperCentre = upperLeft + SLIDERMARGIN;

                Point point = SliderCanvas.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(lowerCentre, 0.0));
                Point point2 = SliderCanvas.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(upperCentre, 0.0));
                
                LowerThumbX = point.X;
                UpperThumbX = point2.X;
            }
            catch
            {
            }
        }

        /// <summary>
        /// A new width changes the value-to-pixel mapping, so the thumbs are placed again.
        /// </summary>
        private void SliderCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateThumbPositions();
        }
    }
}
