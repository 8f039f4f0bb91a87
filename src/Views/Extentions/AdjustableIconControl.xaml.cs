/*
 * Defines a user control that exposes an icon element and five sizing and placement settings as
 * dependency properties, so a parent can set, style or bind them in XAML. The constructor only
 * loads the layout. None of the properties has a change callback or validation, so values are
 * stored exactly as given.
 */
using System.Windows;
using System.Windows.Controls;

namespace RoleSettingApp.Views.Extentions
{
    /// <summary>
    /// AdjustableIconControl.xaml の相互作用ロジック
    /// </summary>
    public partial class AdjustableIconControl : UserControl
    {
        /// <summary>
        /// Accepts any UIElement and defaults to null, so the control has no icon content until one
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(UIElement), typeof(AdjustableIconControl), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to 1.0; no coercion is registered, so zero or negative values are accepted as
        /// set.
        /// </summary>
        public static readonly DependencyProperty IconScaleProperty =
            DependencyProperty.Register("IconScale", typeof(double), typeof(AdjustableIconControl), new PropertyMetadata(1.0));

        public static readonly DependencyProperty IconLengthBaseProperty =
            DependencyProperty.Register("IconLengthBase", typeof(IconLengthBaseType), typeof(AdjustableIconControl), new PropertyMetadata(IconLengthBaseType.Height));

        /// <summary>
        /// Defaults to 0.0 and, like the other numeric settings, is stored without any range check.
        /// </summary>
        public static readonly DependencyProperty IconLengthProperty =
            DependencyProperty.Register("IconLength", typeof(double), typeof(AdjustableIconControl), new PropertyMetadata(0.0));

        /// <summary>
        /// IconTopScale and IconLeftScale both default to 0.5.
        /// </summary>
        public static readonly DependencyProperty IconTopScaleProperty =
            DependencyProperty.Register("IconTopScale", typeof(double), typeof(AdjustableIconControl), new PropertyMetadata(0.5));

        public static readonly DependencyProperty IconLeftScaleProperty =
            DependencyProperty.Register("IconLeftScale", typeof(double), typeof(AdjustableIconControl), new PropertyMetadata(0.5));

        public AdjustableIconControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue, because WPF bindings and styles set
        /// values without calling them; code added here would not run for bound values.
        /// </summary>
        public UIElement Icon
        {
            get => (UIElement)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public double IconScale
        {
            get => (double)GetValue(IconScaleProperty);
            set => SetValue(IconScaleProperty, value);
        }

        public IconLengthBaseType IconLengthBase
        {
            get => (IconLengthBaseType)GetValue(IconLengthBaseProperty);
            set => SetValue(IconLengthBaseProperty, value);
        }

        public double IconLength
        {
            get => (double)GetValue(IconLengthProperty);
            set => SetValue(IconLengthProperty, value);
        }

        public double IconTopScale
        {
            get => (double)GetValue(IconTopScaleProperty);
            set => SetValue(IconTopScaleProperty, value);
        }

        public double IconLeftScale
        {
            get => (double)GetValue(IconLeftScaleProperty);
            set => SetValue(IconLeftScaleProperty, value);
        }
    }
}
