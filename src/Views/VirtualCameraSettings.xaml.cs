/*
 * Code-behind for a user control whose constructor only loads its XAML layout, with no further
 * logic.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// VirtualCameraSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class VirtualCameraSettings : UserControl
    {
        public VirtualCameraSettings()
        {
            InitializeComponent();
        }
    }
}
