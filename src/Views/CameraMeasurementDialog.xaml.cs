/*
 * Camera measurement dialog code-behind that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CameraMeasurementDialog : UserControl
    {
        public CameraMeasurementDialog()
        {
            InitializeComponent();
        }
    }
}
