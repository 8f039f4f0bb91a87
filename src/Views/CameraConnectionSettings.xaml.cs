/*
 * Camera connection settings code-behind that only loads its empty XAML grid.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CameraConnectionSettings : UserControl
    {
        public CameraConnectionSettings()
        {
            InitializeComponent();
        }
    }
}
