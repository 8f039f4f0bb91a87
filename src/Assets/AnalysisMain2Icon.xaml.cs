/*
 * Icon deriving from AnalysisMainIconBase whose constructor loads its paired XAML markup.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisMain2Icon : AnalysisMainIconBase
    {
        public AnalysisMain2Icon()
        {
            InitializeComponent();
        }
    }
}
