/*
 * Icon deriving from AnalysisMainIconBase whose constructor loads its paired XAML markup.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisMain6Icon : AnalysisMainIconBase
    {
        public AnalysisMain6Icon()
        {
            InitializeComponent();
        }
    }
}
