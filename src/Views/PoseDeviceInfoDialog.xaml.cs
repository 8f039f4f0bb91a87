/*
 * Code-behind of the pose device information dialog, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class PoseDeviceInfoDialog : UserControl
    {
        public PoseDeviceInfoDialog()
        {
            InitializeComponent();
        }
    }
}
