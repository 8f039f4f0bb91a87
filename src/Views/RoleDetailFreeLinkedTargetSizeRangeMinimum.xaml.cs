/*
 * View for the free-linked target size range minimum setting, with no logic beyond loading its
 * XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleDetailFreeLinkedTargetSizeRangeMinimum.xaml 的交互逻辑
    /// </summary>
    public partial class RoleDetailFreeLinkedTargetSizeRangeMinimum : UserControl
    {
        public RoleDetailFreeLinkedTargetSizeRangeMinimum()
        {
            InitializeComponent();
        }
    }
}
