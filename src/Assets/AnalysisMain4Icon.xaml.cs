/*
 * Icon deriving from AnalysisMainIconBase whose constructor loads its paired XAML markup.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisMain4Icon : AnalysisMainIconBase
    {
        public AnalysisMain4Icon()
        {
            InitializeComponent();
        }
    }
}
