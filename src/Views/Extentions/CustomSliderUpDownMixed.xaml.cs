/*
 * Wraps a WPF Slider between a minus and a plus button, with a name caption and a value caption
 * above it, and keeps each button enabled only while CurrentValue can still move toward MinValue
 * or MaxValue. CurrentValue is two-way bound both to the owning screen and to the inner Slider, so
 * a change from either side passes through OnCurrentValueChanged, which recomputes CanPlusValue
 * and CanMinusValue. Movement in progress is reported through ValueChangingCommand. A settled
 * value is reported through ValueChangedCommand: at once for button steps and for slider changes
 * made without the mouse, and on mouse release for drags and track clicks. The owner supplies the
 * range, step sizes, caption text, icons and commands; this control only moves the value and
 * raises those signals.
 */
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RoleSettingApp.Views.Extentions
{
    public partial class CustomSliderUpDownMixed : UserControl
    {
        public static readonly DependencyProperty CanCurrentValueChangeProperty = DependencyProperty.Register(nameof(CanCurrentValueChange),
                                                                                                                                           typeof(bool),
                                                                                                                                           typeof(CustomSliderUpDownMixed),
                                                                                                                                           new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty ItemNameProperty = DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata());
        /// <summary>
        /// Two-way by default, so a plain binding from the owner receives values set by the slider
        /// or the buttons. The change callback keeps button enablement in step with every new
        /// value.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(nameof(CurrentValue),
                                                                                                                                typeof(double),
                                                                                                                                typeof(CustomSliderUpDownMixed),
                                                                                                                                new FrameworkPropertyMetadata(default(double),
                                                                                                                                                              FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentValueChanged));
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register(nameof(CurrentState), typeof(object), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(double), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata(default(double)));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(double), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata(default(double)));
        /// <summary>
        /// Text shown right-aligned above the slider. The control never derives it from
        /// CurrentValue, so the owner must keep it formatted.
        /// </summary>
        public static readonly DependencyProperty CurrentDisplayValueProperty = DependencyProperty.Register(nameof(CurrentDisplayValue),
                                                                                                                                             typeof(string),
                                                                                                                                             typeof(CustomSliderUpDownMixed),
                                                                                                                                             new FrameworkPropertyMetadata(null,
                                                                                                                                                                           FrameworkPropertyMetadataOptions
                                                                                                                                                                               .BindsTwoWayByDefault));
        /// <summary>
        /// Snap interval of the inner Slider. It is registered without metadata, so it stays 0
        /// unless set.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register(nameof(TickFrequency), typeof(double), typeof(CustomSliderUpDownMixed));
        /// <summary>
        /// Amount one plus or minus click adds or removes. It is independent of TickFrequency and
        /// also defaults to 0.
        /// </summary>
        public static readonly DependencyProperty TicksValueProperty = DependencyProperty.Register(nameof(TicksValue), typeof(double), typeof(CustomSliderUpDownMixed));
        /// <summary>
        /// Backing flag for the plus button's IsEnabled binding. It starts false and is first
        /// computed by UpdateButtonStates on Loaded.
        /// </summary>
        public static readonly DependencyProperty CanPlusValueProperty = DependencyProperty.Register(nameof(CanPlusValue), typeof(bool), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty CanMinusValueProperty = DependencyProperty.Register(nameof(CanMinusValue),
                                                                                                                                   typeof(bool),
                                                                                                                                   typeof(CustomSliderUpDownMixed),
                                                                                                                                   new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Content placed in the plus and minus buttons. A UIElement can have only one visual
        /// parent, so each control instance needs its own icon objects.
        /// </summary>
        public static readonly DependencyProperty MaxIconProperty = DependencyProperty.Register(nameof(MaxIcon), typeof(UIElement), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty MinIconProperty = DependencyProperty.Register(nameof(MinIcon), typeof(UIElement), typeof(CustomSliderUpDownMixed), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Owner-supplied commands. ValueChangedCommand marks a settled value and
        /// ValueChangingCommand marks intermediate movement. Every call site tolerates them being
        /// null.
        /// </summary>
        public static readonly DependencyProperty ValueChangedCommandProperty = DependencyProperty.Register(nameof(ValueChangedCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownMixed));
        public static readonly DependencyProperty ValueChangingCommandProperty = DependencyProperty.Register(nameof(ValueChangingCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownMixed));
        public static readonly DependencyProperty DragStartedCommandProperty = DependencyProperty.Register(nameof(DragStartedCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownMixed));
        public static readonly DependencyProperty DragCompletedCommandProperty = DependencyProperty.Register(nameof(DragCompletedCommand), typeof(DelegateCommand), typeof(CustomSliderUpDownMixed));
        /// <summary>
        /// Margin around the name caption, zero on all sides unless set.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(nameof(TextMargin), typeof(Thickness), typeof(CustomSliderUpDownMixed), new PropertyMetadata(new Thickness(0)));

        public CustomSliderUpDownMixed()
        {
            InitializeComponent();
            // Refreshes the buttons once the control is loaded, so values assigned earlier are
            // reflected. This includes a MinValue or MaxValue set after CurrentValue, which no
            // callback covers.
            this.Loaded += (s, e) => UpdateButtonStates();
            // Registered with handledEventsToo set to true. The slider's thumb and repeat buttons
            // mark the mouse-up as handled, and without this a release on them would never reach
            // Slider_MouseLeftButtonUp.
            this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Slider_MouseLeftButtonUp), true);
            // Also registered with handledEventsToo, so the handler still runs when an element
            // inside marks ValueChanged as handled.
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

        public object CurrentState
        {
            get { return GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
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

        public UIElement MaxIcon
        {
            get { return (UIElement)GetValue(MaxIconProperty); }
            set { SetValue(MaxIconProperty, value); }
        }

        public UIElement MinIcon
        {
            get { return (UIElement)GetValue(MinIconProperty); }
            set { SetValue(MinIconProperty, value); }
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
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        /// <summary>
        /// Created lazily on first read and reused afterwards. It ignores its parameter, forwards
        /// to DragStartedCommand, and does nothing while that is unbound.
        /// </summary>
        private DelegateCommand<object>? _onThumbDragStartedCommand;
        public DelegateCommand<object> OnThumbDragStartedCommand => _onThumbDragStartedCommand ??= new(x => DragStartedCommand?.Execute());

        private DelegateCommand<object>? _onThumbDragCompletedCommand;
        public DelegateCommand<object> OnThumbDragCompletedCommand => _onThumbDragCompletedCommand ??= new(x => DragCompletedCommand?.Execute());

        /// <summary>
        /// WPF invokes this only when the stored CurrentValue actually differs from the previous
        /// one, so re-setting the same value does not refresh the buttons.
        /// </summary>
        private static void OnCurrentValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CustomSliderUpDownMixed control)
            {
                control.UpdateButtonStates();
            }
        }
        /// <summary>
        /// Walks up the visual tree from the element under the mouse and returns true at the first
        /// Thumb, RepeatButton or TickBar, which are the slider's own parts. The plus and minus
        /// controls are plain Buttons, so a release on them returns false and their click handlers
        /// report the change instead.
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
        /// Steps up by TicksValue only while below MaxValue, then reports the result as final
        /// without consulting CanExecute. Example: MinValue 0, MaxValue 10, TicksValue 2,
        /// CurrentValue 6 gives 8, and CanPlusValue stays true. With TicksValue left at 0, a click
        /// leaves the value unchanged but still executes ValueChangedCommand.
        /// </summary>
        private void PlusButton_Click(object sender, RoutedEventArgs e)
        {
            if (MaxValue > CurrentValue)
            {
                // Setting CurrentValue runs OnCurrentValueChanged and moves the bound Slider
                // before the command below executes.
                CurrentValue += TicksValue;
                ValueChangedCommand?.Execute();
            }
        }

        /// <summary>
        /// Steps down while above MinValue. Example: TicksValue 2 and CurrentValue 2 with MinValue
        /// 0 gives 0, after which CanMinusValue becomes false and the button disables.
        /// </summary>
        private void MinusButton_Click(object sender, RoutedEventArgs e)
        {
            if (MinValue < CurrentValue)
            {
                CurrentValue -= TicksValue;
                ValueChangedCommand?.Execute();
            }
        }

        /// <summary>
        /// Sends the final notice when the mouse is released over the slider's thumb, track buttons
        /// or tick bar, which ends a drag or a track click. Unlike the button handlers, this one
        /// checks CanExecute first.
        /// </summary>
        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (HasThumbOrRepeatButtonAncestor(e.OriginalSource as DependencyObject) && ValueChangedCommand != null && ValueChangedCommand.CanExecute())
            {
                ValueChangedCommand.Execute();
            }
        }

        /// <summary>
        /// Every real movement raises ValueChangingCommand; the NewValue != OldValue guard drops
        /// notifications that carry no change. The second block decides whether the movement also
        /// counts as final.
        /// </summary>
        private void Slider_ValueChanging(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (e.NewValue != e.OldValue && ValueChangingCommand != null && ValueChangingCommand.CanExecute())
            {
                ValueChangingCommand.Execute();
            }
            if(e.OriginalSource is Slider slider)
            {
                // While the thumb is dragged or a track button is held, mouse capture lies inside
                // the Slider, so the final notice waits for Slider_MouseLeftButtonUp. Changes
                // without capture, such as keyboard steps or a value pushed through the binding,
                // are final at once.
                if(!slider.IsMouseCaptureWithin)
                {
                    if (ValueChangedCommand?.CanExecute() ?? false)
                        ValueChangedCommand.Execute();
                }
            }
        }

        /// <summary>
        /// Uses strict comparisons, so CurrentValue equal to MaxValue disables plus. With MinValue
        /// and MaxValue both left at 0, both buttons stay disabled. Runs only on Loaded and on
        /// CurrentValue changes, not when the range changes.
        /// </summary>
        private void UpdateButtonStates()
        {
            CanPlusValue = CurrentValue < MaxValue;
            CanMinusValue = CurrentValue > MinValue;
        }
    }
}
