/*
 * Code-behind of the left-hand tab menu, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class Menu : UserControl
    {
        public Menu()
        {
            InitializeComponent();
        }
    }
}
