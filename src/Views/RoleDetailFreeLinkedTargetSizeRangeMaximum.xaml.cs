/*
 * View for the free-linked target size range maximum setting, with no logic beyond loading its
 * XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// RoleDetailFreeLinkedTargetSizeRangeMaximum.xaml 的交互逻辑
    /// </summary>
    public partial class RoleDetailFreeLinkedTargetSizeRangeMaximum : UserControl
    {
        public RoleDetailFreeLinkedTargetSizeRangeMaximum()
        {
            InitializeComponent();
        }
    }
}
