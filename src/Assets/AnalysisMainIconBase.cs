/*
 * Defines a UserControl that carries two Brush dependency properties, a fill and a stroke, so XAML
 * can set, style or bind an icon's colours; it loads no markup of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RoleSettingApp.Assets;

public class AnalysisMainIconBase : UserControl
{
    public AnalysisMainIconBase() { }
    /// <summary>
    /// When the property is unset, reading the fill returns black.
    /// </summary>
    public static readonly DependencyProperty AnalysisMainIconFillProperty = DependencyProperty.Register("AnalysisMainIconFill", typeof(Brush), typeof(AnalysisMainIconBase), new PropertyMetadata(Brushes.Black));
    public Brush AnalysisMainIconFill
    {
        get => (Brush)GetValue(AnalysisMainIconFillProperty);
        set => SetValue(AnalysisMainIconFillProperty, value);
    }
    /// <summary>
    /// When the property is unset, reading the stroke returns a transparent brush.
    /// </summary>
    public static readonly DependencyProperty AnalysisMainIconStrokeProperty = DependencyProperty.Register("AnalysisMainIconStroke", typeof(Brush), typeof(AnalysisMainIconBase), new PropertyMetadata(Brushes.Transparent));
    public Brush AnalysisMainIconStroke
    {
        get => (Brush)GetValue(AnalysisMainIconStrokeProperty);
        set => SetValue(AnalysisMainIconStrokeProperty, value);
    }
}
