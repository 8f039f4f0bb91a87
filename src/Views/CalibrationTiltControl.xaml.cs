/*
 * Loads the tilt calibration layout, a single slider named tiltSlider.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationTiltControl : UserControl
    {
        public CalibrationTiltControl()
        {
            InitializeComponent();
        }
    }
}
