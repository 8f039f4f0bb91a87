/*
 * Analysis view code-behind that only loads its XAML, an empty grid.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class Analysis : UserControl
    {
        public Analysis()
        {
            InitializeComponent();
        }
    }
}
