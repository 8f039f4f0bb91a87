/*
 * Monitoring menu view code-behind that only loads its XAML: the role-set page, stop and tally lock.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class MonitoringMenu : UserControl
    {
        public MonitoringMenu()
        {
            InitializeComponent();
        }
    }
}
