/*
 * Code-behind of the EdgeBox status header, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class EdgeBoxStatus : UserControl
    {
        public EdgeBoxStatus()
        {
            InitializeComponent();
        }
    }
}
