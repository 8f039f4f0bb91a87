/*
 * Code-behind of the PTZ camera list on the device setting tab, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class DeviceCameraSettings : UserControl
    {
        public DeviceCameraSettings()
        {
            InitializeComponent();
        }
    }
}
