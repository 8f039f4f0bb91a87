/*
 * View for the follower linked size range direction setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerLinkedSizeRange.xaml
    /// </summary>
    public partial class RoleDetailFollowerLinkedSizeRange : UserControl
    {
        public RoleDetailFollowerLinkedSizeRange()
        {
            InitializeComponent();
        }
    }
}
