/*
 * Calibration footer code-behind that only loads its empty XAML grid.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class CalibrationFooter : UserControl
    {
        public CalibrationFooter()
        {
            InitializeComponent();
        }
    }
}
