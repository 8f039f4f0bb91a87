/*
 * Camera list of the PTZ setting dialog, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for PtzSettingCameraSettingList.xaml
    /// </summary>
    public partial class PtzSettingCameraSettingList : UserControl
    {
        public PtzSettingCameraSettingList()
        {
            InitializeComponent();
        }
    }
}
