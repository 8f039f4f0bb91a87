/*
 * Loads the pan calibration layout, a single slider named panSlider.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationPanControl : UserControl
    {
        public CalibrationPanControl()
        {
            InitializeComponent();
        }
    }
}
