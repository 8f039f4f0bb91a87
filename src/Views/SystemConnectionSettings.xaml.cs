/*
 * Code-behind for a user control that holds no logic beyond loading its XAML layout in the
 * constructor.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// SystemConnectionSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class SystemConnectionSettings : UserControl
    {
        public SystemConnectionSettings()
        {
            InitializeComponent();
        }
    }
}
