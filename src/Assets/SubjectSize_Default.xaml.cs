/*
 * Defines an icon control whose fill and stroke brushes can be set from XAML or bindings. The two
 * brushes are WPF dependency properties, so styles, bindings and animations can drive them. The
 * CLR properties only forward to GetValue and SetValue, so any logic added there is skipped when
 * WPF sets the values directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RoleSettingApp.Assets;

public partial class SubjectSize_Default: UserControl
{
    /// <summary>
    /// Defaults to gray when nothing sets the fill; the default is shared by every instance.
    /// </summary>
    public static readonly DependencyProperty IconFillProperty = DependencyProperty.Register(
        nameof(IconFill),
        typeof(Brush),
        typeof(SubjectSize_Default),
        new PropertyMetadata(Brushes.Gray));

    /// <summary>
    /// Defaults to white when nothing sets the stroke.
    /// </summary>
    public static readonly DependencyProperty IconStrokeProperty = DependencyProperty.Register(
        nameof(IconStroke),
        typeof(Brush),
        typeof(SubjectSize_Default),
        new PropertyMetadata(Brushes.White));

    public SubjectSize_Default()
    {
        InitializeComponent();
    }

    public Brush IconFill
    {
        get => (Brush)GetValue(IconFillProperty);
        set => SetValue(IconFillProperty, value);
    }

    public Brush IconStroke
    {
        get => (Brush)GetValue(IconStrokeProperty);
        set => SetValue(IconStrokeProperty, value);
    }
}
