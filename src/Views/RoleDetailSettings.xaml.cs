/*
 * Container view for role detail settings, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleDetailSettings.xaml 的交互逻辑
    /// </summary>
    public partial class RoleDetailSettings : UserControl
    {
        public RoleDetailSettings()
        {
            InitializeComponent();
        }
    }
}
