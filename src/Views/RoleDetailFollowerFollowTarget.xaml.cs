/*
 * View for the follower follow-target setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerFollowTarget.xaml
    /// </summary>
    public partial class RoleDetailFollowerFollowTarget : UserControl
    {
        public RoleDetailFollowerFollowTarget()
        {
            InitializeComponent();
        }
    }
}
