/*
 * Application settings view code-behind that only loads its empty grid.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class ApplicationSetting : UserControl
    {
        public ApplicationSetting()
        {
            InitializeComponent();
        }
    }
}
