/*
 * Code-behind of the display unit choice on the system setting tab, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class DisplayUnitSettingsSelect : UserControl
    {
        public DisplayUnitSettingsSelect()
        {
            InitializeComponent();
        }
    }
}
