/*
 * View for the follower group setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerGroupSetting.xaml
    /// </summary>
    public partial class RoleDetailFollowerGroupSetting : UserControl
    {
        public RoleDetailFollowerGroupSetting()
        {
            InitializeComponent();
        }
    }
}
