/*
 * View for the follower tally lock mode setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerTallyLockMode.xaml
    /// </summary>
    public partial class RoleDetailFollowerTallyLockMode : UserControl
    {
        public RoleDetailFollowerTallyLockMode()
        {
            InitializeComponent();
        }
    }
}
