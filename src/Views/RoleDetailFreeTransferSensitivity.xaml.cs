/*
 * View for the free transfer sensitivity setting, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleDetailFreeTransferSensitivity.xaml 的交互逻辑
    /// </summary>
    public partial class RoleDetailFreeTransferSensitivity : UserControl
    {
        public RoleDetailFreeTransferSensitivity()
        {
            InitializeComponent();
        }
    }
}
