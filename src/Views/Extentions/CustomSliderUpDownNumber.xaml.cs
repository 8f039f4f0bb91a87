/*
 * Puts a WPF Slider between a "-" and a "+" button under a name caption and a value caption, and
 * enables each button only while CurrentValue has room toward MinValue or MaxValue. CurrentValue
 * is two-way bound to the owner and to the inner Slider, and every change runs
 * OnCurrentValueChanged to refresh CanPlusValue and CanMinusValue. ValueChangingCommand reports
 * intermediate movement. ValueChangedCommand reports the settled value immediately for button
 * steps and non-mouse slider changes, and on mouse release for drags and track clicks. The owner
 * provides the range, steps, caption text and commands.
 */
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RoleSettingApp.Views.Extentions
{
    public partial class CustomSliderUpDownNumber : UserControl
    {
        public static readonly DependencyProperty CanCurrentValueChangeProperty = DependencyProperty.Register(nameof(CanCurrentValueChange),
                                                                                                                                           typeof(bool),
                                                                                                                                           typeof(CustomSliderUpDownNumber),
                                                                                                                                           new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ItemNameProperty = DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(CustomSliderUpDownNumber), new FrameworkPropertyMetadata());
        /// <summary>
        /// Binds two-way by default, so the owner's binding receives values produced by dragging or
        /// stepping. The callback keeps button enablement current.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(nameof(CurrentValue),
                                                                                                                                typeof(double),
                                                                                                                                typeof(CustomSliderUpDownNumber),
                                                                                                                                new FrameworkPropertyMetadata(default(double),
                                                                                                                                                              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(CustomSliderUpDownNumber), new FrameworkPropertyMetadata(default(double)));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(CustomSliderUpDownNumber), new FrameworkPropertyMetadata(default(double)));
        /// <summary>
        /// Right-hand caption text. The control never formats CurrentValue into it; the owner must.
        /// </summary>
        public static readonly DependencyProperty CurrentDisplayValueProperty = DependencyProperty.Register(nameof(CurrentDisplayValue),
                                                                                                                                             typeof(string),
                                                                                                                                             typeof(CustomSliderUpDownNumber),
                                                                                                                                             new FrameworkPropertyMetadata(null,
                                                                                                                                                                           FrameworkPropertyMetadataOptions
                                                                                                                                                                               .BindsTwoWayByDefault));
        /// <summary>
        /// Snap interval of the inner Slider, 0 unless set because no metadata is given.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register(nameof(TickFrequency), typeof(double), typeof(CustomSliderUpDownNumber));
        /// <summary>
        /// Step used by the plus and minus buttons, separate from TickFrequency and 0 unless set.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty = DependencyProperty.Register(nameof(TicksValue), typeof(double), typeof(CustomSliderUpDownNumber));
        /// <summary>
        /// Drives the plus button's IsEnabled. It is false until UpdateButtonStates first runs on
        /// Loaded.
        /// </summary>
        public static readonly DependencyProperty CanPlusValueProperty = DependencyProperty.Register(nameof(CanPlusValue), typeof(bool), typeof(CustomSliderUpDownNumber), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CanMinusValueProperty = DependencyProperty.Register(nameof(CanMinusValue),
                                                                                                                                   typeof(bool),
                                                                                                                                   typeof(CustomSliderUpDownNumber),
                                                                                                                                   new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Owner-supplied commands: ValueChangedCommand for a settled value and
        /// ValueChangingCommand for movement in progress. All call sites allow them to be null.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownNumber));
        public static readonly DependencyProperty ValueChangingCommandProperty = DependencyProperty.Register(nameof(ValueChangingCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownNumber));
        public static readonly DependencyProperty DragStartedCommandProperty = DependencyProperty.Register(nameof(DragStartedCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownNumber));
        public static readonly DependencyProperty DragCompletedCommandProperty = DependencyProperty.Register(nameof(DragCompletedCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownNumber));


        public CustomSliderUpDownNumber()
        {
            InitializeComponent();
            // A one-time refresh on Loaded covers values set before display, including a range
            // assigned after CurrentValue, since range changes trigger no callback.
            this.Loaded += (s, e) => UpdateButtonStates();
            // Uses handledEventsToo because the thumb and track repeat buttons mark the mouse-up
            // as handled. Otherwise, releasing them would never notify the owner.
            this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_MouseLeftButtonUp), true);
            // Listens with handledEventsToo so ValueChanged is seen even if an inner element marks
            // it as handled.
            this.AddHandler(Slider.ValueChangedEvent, new RoutedPropertyChangedEventHandler<double>(Slider_ValueChanging), true);
        }
        public bool CanCurrentValueChange
        {
            get { return (bool)GetValue(CanCurrentValueChangeProperty); }
            set { SetValue(CanCurrentValueChangeProperty, value); }
        }

        public string ItemName
        {
            get { return (string)GetValue(ItemNameProperty); }
            set { SetValue(ItemNameProperty, value); }
        }

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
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

        public string CurrentDisplayValue
        {
            get { return (string)GetValue(CurrentDisplayValueProperty); }
            set { SetValue(CurrentDisplayValueProperty, value); }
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

        public bool CanPlusValue
        {
            get { return (bool)GetValue(CanPlusValueProperty); }
            set { SetValue(CanPlusValueProperty, value); }
        }

        public bool CanMinusValue
        {
            get { return (bool)GetValue(CanMinusValueProperty); }
            set { SetValue(CanMinusValueProperty, value); }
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
        /// Built on first access and cached. It discards its parameter and forwards to
        /// DragStartedCommand, or does nothing if that is unbound.
        /// </summary>
        private DelegateCommand<object>? _onThumbDragStartedCommand;
        public DelegateCommand<object> OnThumbDragStartedCommand => _onThumbDragStartedCommand ??= new(x => DragStartedCommand?.Execute());

        private DelegateCommand<object>? _onThumbDragCompletedCommand;
        public DelegateCommand<object> OnThumbDragCompletedCommand => _onThumbDragCompletedCommand ??= new(x => DragCompletedCommand?.Execute());

        /// <summary>
        /// Called by WPF only when CurrentValue actually changes value, so re-setting the same
        /// number leaves the buttons untouched.
        /// </summary>
        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderUpDownNumber control)
            {
                control.UpdateButtonStates();
            }
        }
        /// <summary>
        /// Climbs the visual tree from the mouse's original source and stops with true at a Thumb,
        /// RepeatButton or TickBar, the slider's own parts. The "-" and "+" controls are ordinary
        /// Buttons, so releases on them return false and do not repeat the notice their click
        /// handlers already sent.
        /// </summary>
        private static bool HasThumbOrRepeatButtonAncestor(DependencyObject? obj)
        {
            while (obj != null)
            {
                if (obj is Thumb || obj is RepeatButton || obj is TickBar)
                    return true;
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            }
            return false;
        }

        /// <summary>
        /// Set while a plus or minus click moves CurrentValue, so the bound Slider's change is not
        /// reported a second time.
        /// </summary>
        private bool _isStepping;

        /// <summary>
        /// Adds TicksValue only while CurrentValue is below MaxValue and then signals a final value
        /// without checking CanExecute. Example: MaxValue 10, TicksValue 3, CurrentValue 5 gives 8,
        /// and plus stays enabled. With TicksValue at 0, the value stays put but the command still
        /// executes.
        /// </summary>
        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            if (MaxValue > CurrentValue)
            {
                // The assignment runs OnCurrentValueChanged and moves the bound Slider before the
                // owner is notified.
                _isStepping = true;
                CurrentValue = System.Math.Min(CurrentValue + TicksValue, MaxValue);
                _isStepping = false;
                ValueChangedCommand?.Execute();
            }
        }

        /// <summary>
        /// Subtracts TicksValue while above MinValue. Example: MinValue 0, TicksValue 3,
        /// CurrentValue 3 gives 0, and minus then disables.
        /// </summary>
        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            if (MinValue < CurrentValue)
            {
                _isStepping = true;
                CurrentValue = System.Math.Max(CurrentValue - TicksValue, MinValue);
                _isStepping = false;
                ValueChangedCommand?.Execute();
            }
        }

        /// <summary>
        /// Fires the final notice when a drag or track click ends over a slider part. This path
        /// checks CanExecute; the button paths do not.
        /// </summary>
        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (HasThumbOrRepeatButtonAncestor(e.OriginalSource as DependencyObject) && ValueChangedCommand != null && ValueChangedCommand.CanExecute())
            {
                ValueChangedCommand.Execute();
            }
        }

        /// <summary>
        /// Any real movement raises ValueChangingCommand, and equal old and new values are ignored.
        /// The nested check then decides whether this change is also the settled one.
        /// </summary>
        private void Slider_ValueChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue != e.OldValue && ValueChangingCommand != null && ValueChangingCommand.CanExecute())
            {
                ValueChangingCommand.Execute();
            }
            if(e.OriginalSource is Slider slider)
            {
                // Mouse capture inside the Slider means a thumb drag or a held track button is in
                // progress, so the final notice is left to Slider_MouseLeftButtonUp. Keyboard
                // steps and binding-driven changes have no capture and count as final immediately,
                // except plus and minus steps, whose click handlers send their own notice.
                if(!slider.IsMouseCaptureWithin && !_isStepping)
                {
                    if (ValueChangedCommand?.CanExecute() ?? false)
                        ValueChangedCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Strict comparisons: reaching MaxValue disables "+", and reaching MinValue disables "-".
        /// With both bounds at their default 0, both buttons stay disabled.
        /// </summary>
        private void UpdateButtonStates()
        {
            CanPlusValue = CurrentValue < MaxValue;
            CanMinusValue = CurrentValue > MinValue;
        }
    }
}
