/*
 * Performance meter view code-behind that only loads its XAML: the AI processing rate and warning.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Views
{
    public partial class PerformanceMeter : UserControl
    {
        public PerformanceMeter()
        {
            InitializeComponent();
        }
    }
}
