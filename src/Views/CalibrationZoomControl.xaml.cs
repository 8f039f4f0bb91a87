/*
 * Loads the zoom calibration layout, a single slider named zoomSlider.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationZoomControl : UserControl
    {
        public CalibrationZoomControl()
        {
            InitializeComponent();
        }
    }
}
