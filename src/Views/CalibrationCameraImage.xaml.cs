/*
 * Loads the calibration layout holding a single camera Image in a grid.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationCameraImage : UserControl
    {
        public CalibrationCameraImage()
        {
            InitializeComponent();
        }
    }
}
