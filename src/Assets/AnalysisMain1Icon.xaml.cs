/*
 * Icon deriving from AnalysisMainIconBase whose constructor loads its paired XAML markup.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisMain1Icon : AnalysisMainIconBase
    {
        public AnalysisMain1Icon()
        {
            InitializeComponent();
        }
    }
}
