/*
 * Zoom control of the PTZ setting dialog, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for PtzSettingZoomControl.xaml
    /// </summary>
    public partial class PtzSettingZoomControl : UserControl
    {
        public PtzSettingZoomControl()
        {
            InitializeComponent();
        }
    }
}
