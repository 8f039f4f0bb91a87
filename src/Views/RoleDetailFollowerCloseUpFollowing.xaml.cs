/*
 * View for the follower close-up following setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerCloseUpFollowing.xaml
    /// </summary>
    public partial class RoleDetailFollowerCloseUpFollowing : UserControl
    {
        public RoleDetailFollowerCloseUpFollowing()
        {
            InitializeComponent();
        }
    }
}
