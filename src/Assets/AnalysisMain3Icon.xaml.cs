/*
 * Icon deriving from AnalysisMainIconBase whose constructor loads its paired XAML markup.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisMain3Icon : AnalysisMainIconBase
    {
        public AnalysisMain3Icon()
        {
            InitializeComponent();
        }
    }
}
