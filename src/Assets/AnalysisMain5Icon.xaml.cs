/*
 * Icon deriving from AnalysisMainIconBase whose constructor loads its paired XAML markup.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisMain5Icon : AnalysisMainIconBase
    {
        public AnalysisMain5Icon()
        {
            InitializeComponent();
        }
    }
}
