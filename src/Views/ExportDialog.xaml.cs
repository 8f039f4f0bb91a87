/*
 * Code-behind of the settings export dialog, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class ExportDialog : UserControl
    {
        public ExportDialog()
        {
            InitializeComponent();
        }
    }
}
