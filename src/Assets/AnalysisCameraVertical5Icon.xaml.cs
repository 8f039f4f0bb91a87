/*
 * Vertical camera icon that inherits the base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraVertical5Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraVertical5Icon()
        {
            InitializeComponent();
        }
    }
}
