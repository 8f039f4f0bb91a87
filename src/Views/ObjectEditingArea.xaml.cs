/*
 * Calibration drawing area code-behind that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class ObjectEditingArea : UserControl
    {
        public ObjectEditingArea()
        {
            InitializeComponent();
        }
    }
}
