/*
 * Code-behind of the settings import dialog, which only loads its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class ImportDialog : UserControl
    {
        public ImportDialog()
        {
            InitializeComponent();
        }
    }
}
