/*
 * Code-behind of the composition adjustment method choice on the system setting tab, which only
 * loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CompositionAdjustmentSelect : UserControl
    {
        public CompositionAdjustmentSelect()
        {
            InitializeComponent();
        }
    }
}
