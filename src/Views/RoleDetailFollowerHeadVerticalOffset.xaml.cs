/*
 * View for the follower head vertical offset setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerHeadVerticalOffset.xaml
    /// </summary>
    public partial class RoleDetailFollowerHeadVerticalOffset : UserControl
    {
        public RoleDetailFollowerHeadVerticalOffset()
        {
            InitializeComponent();
        }
    }
}
