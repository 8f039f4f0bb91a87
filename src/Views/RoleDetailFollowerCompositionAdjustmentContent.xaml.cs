/*
 * View for the follower composition adjustment buttons, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for RoleDetailFollowerCompositionAdjustmentContent.xaml
    /// </summary>
    public partial class RoleDetailFollowerCompositionAdjustmentContent : UserControl
    {
        public RoleDetailFollowerCompositionAdjustmentContent()
        {
            InitializeComponent();
        }
    }
}
