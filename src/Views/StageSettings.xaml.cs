/*
 * Code-behind whose constructor only loads the control's XAML layout and adds no other logic.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// StageSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class StageSettings : UserControl
    {
        public StageSettings()
        {
            InitializeComponent();
        }
    }
}
