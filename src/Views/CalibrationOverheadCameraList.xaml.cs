/*
 * Loads the overhead camera list layout, a DataGrid named CameraLists.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationOverheadCameraList : UserControl
    {
        public CalibrationOverheadCameraList()
        {
            InitializeComponent();
        }
    }
}
