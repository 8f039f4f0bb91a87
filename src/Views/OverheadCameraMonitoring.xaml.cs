/*
 * Overhead camera monitoring view code-behind that only loads its XAML: the two overhead camera tiles.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class OverheadCameraMonitoring : UserControl
    {
        public OverheadCameraMonitoring()
        {
            InitializeComponent();
        }
    }
}
