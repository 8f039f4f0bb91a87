/*
 * View for the follower head horizontal offset setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerHeadHorizontalOffset.xaml
    /// </summary>
    public partial class RoleDetailFollowerHeadHorizontalOffset : UserControl
    {
        public RoleDetailFollowerHeadHorizontalOffset()
        {
            InitializeComponent();
        }
    }
}
