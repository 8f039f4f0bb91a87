/*
 * Dialog for setting a role's fixed PTZ position from the live feed, with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// Interaction logic for PtzSettingDialog.xaml
    /// </summary>
    public partial class PtzSettingDialog : UserControl
    {
        public PtzSettingDialog()
        {
            InitializeComponent();
        }
    }
}
