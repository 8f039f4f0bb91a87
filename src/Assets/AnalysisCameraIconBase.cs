/*
 * Shared base control that registers three Brush dependency properties, so every derived camera
 * icon can be recoloured through bindings or styles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RoleSettingApp.Assets
{
    public class AnalysisCameraIconBase : UserControl
    {
        /// <summary>
        /// The fill defaults to black, while the stroke and text brushes default to transparent and
        /// draw nothing until a caller sets them.
        /// </summary>
        public static readonly DependencyProperty AnalysisCameraIconFillProperty =
            DependencyProperty.Register("AnalysisCameraIconFill", typeof(Brush), typeof(AnalysisCameraIconBase),
                new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty AnalysisCameraIconStrokeProperty =
            DependencyProperty.Register("AnalysisCameraIconStroke", typeof(Brush), typeof(AnalysisCameraIconBase),
                new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty AnalysisCameraIconTextProperty =
            DependencyProperty.Register("AnalysisCameraIconText", typeof(Brush), typeof(AnalysisCameraIconBase),
                new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. WPF bindings and styles bypass
        /// them, so logic added to these setters would not run.
        /// </summary>
        public Brush AnalysisCameraIconFill
        {
            get => (Brush)GetValue(AnalysisCameraIconFillProperty);
            set => SetValue(AnalysisCameraIconFillProperty, value);
        }

        public Brush AnalysisCameraIconStroke
        {
            get => (Brush)GetValue(AnalysisCameraIconStrokeProperty);
            set => SetValue(AnalysisCameraIconStrokeProperty, value);
        }

        public Brush AnalysisCameraIconText
        {
            get => (Brush)GetValue(AnalysisCameraIconTextProperty);
            set => SetValue(AnalysisCameraIconTextProperty, value);
        }
    }
}
