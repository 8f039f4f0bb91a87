/*
 * Code-behind for a user control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using RoleSettingApp.ViewModels;
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleSetSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class RoleSetSetting : UserControl
    {
        public RoleSetSetting()
        {
            InitializeComponent();
        }
    }
}
