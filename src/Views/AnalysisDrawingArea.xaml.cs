/*
 * Loads the drawing area layout, a single RichCanvas items control.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class AnalysisDrawingArea : UserControl
    {
        public AnalysisDrawingArea()
        {
            InitializeComponent();
        }
    }
}
