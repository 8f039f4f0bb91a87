/*
 * View for the follower target size setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerTargetSize.xaml
    /// </summary>
    public partial class RoleDetailFollowerTargetSize : UserControl
    {
        public RoleDetailFollowerTargetSize()
        {
            InitializeComponent();
        }
    }
}
