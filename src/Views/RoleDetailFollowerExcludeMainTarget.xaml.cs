/*
 * View for the follower exclude-main-target setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerExcludeMainTarget.xaml
    /// </summary>
    public partial class RoleDetailFollowerExcludeMainTarget : UserControl
    {
        public RoleDetailFollowerExcludeMainTarget()
        {
            InitializeComponent();
        }
    }
}
