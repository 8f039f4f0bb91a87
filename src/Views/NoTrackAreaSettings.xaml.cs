/*
 * No-track area settings code-behind that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class NoTrackAreaSettings : UserControl
    {
        public NoTrackAreaSettings()
        {
            InitializeComponent();
        }
    }
}
