/*
 * View for the follower relative order setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerRelativeOrder.xaml
    /// </summary>
    public partial class RoleDetailFollowerRelativeOrder : UserControl
    {
        public RoleDetailFollowerRelativeOrder()
        {
            InitializeComponent();
        }
    }
}
