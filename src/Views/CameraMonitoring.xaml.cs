/*
 * Camera monitoring view code-behind that only loads its XAML: the six camera tiles.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CameraMonitoring : UserControl
    {
        public CameraMonitoring()
        {
            InitializeComponent();
        }
    }
}
