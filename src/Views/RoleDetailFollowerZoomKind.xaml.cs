/*
 * View for the follower zoom-kind setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleDetailFollowerZoomKind.xaml 的交互逻辑
    /// </summary>
    public partial class RoleDetailFollowerZoomKind : UserControl
    {
        public RoleDetailFollowerZoomKind()
        {
            InitializeComponent();
        }
    }
}
