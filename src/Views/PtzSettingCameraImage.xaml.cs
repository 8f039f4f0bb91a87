/*
 * Camera image of the PTZ setting dialog, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for PtzSettingCameraImage.xaml
    /// </summary>
    public partial class PtzSettingCameraImage : UserControl
    {
        public PtzSettingCameraImage()
        {
            InitializeComponent();
        }
    }
}
