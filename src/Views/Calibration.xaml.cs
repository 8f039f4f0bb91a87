/*
 * Calibration view code-behind that only loads its empty XAML grid.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class Calibration : UserControl
    {
        public Calibration()
        {
            InitializeComponent();
        }
    }
}
