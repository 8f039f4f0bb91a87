/*
 * Loads the calibration camera list layout, a DataGrid named CameraLists.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationCameraList : UserControl
    {
        public CalibrationCameraList()
        {
            InitializeComponent();
        }
    }
}
