/*
 * View for the follower base-point setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerBasePoint.xaml
    /// </summary>
    public partial class RoleDetailFollowerBasePoint : UserControl
    {
        public RoleDetailFollowerBasePoint()
        {
            InitializeComponent();
        }
    }
}
