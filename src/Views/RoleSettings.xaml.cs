/*
 * Code-behind for a user control; the constructor does nothing except load its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class RoleSettings : UserControl
    {
        public RoleSettings()
        {
            InitializeComponent();
        }
    }
}
