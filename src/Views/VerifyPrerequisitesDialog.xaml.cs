/*
 * Code-behind for a user control; its constructor only calls InitializeComponent to load the XAML
 * layout.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    /// <summary>
    /// VerifyPrerequisitesDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class VerifyPrerequisitesDialog : UserControl
    {
        public VerifyPrerequisitesDialog()
        {
            InitializeComponent();
        }
    }
}
