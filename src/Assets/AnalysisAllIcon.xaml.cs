/*
 * Plain UserControl icon whose constructor loads its paired XAML markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets
{
    public partial class AnalysisAllIcon : UserControl
    {
        public AnalysisAllIcon()
        {
            InitializeComponent();
        }
    }
}
