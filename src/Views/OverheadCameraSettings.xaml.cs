/*
 * Code-behind of the overhead camera list on the device setting tab, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class OverheadCameraSettings : UserControl
    {
        public OverheadCameraSettings()
        {
            InitializeComponent();
        }
    }
}
