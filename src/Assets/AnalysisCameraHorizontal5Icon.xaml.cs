/*
 * Camera icon that inherits the three base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraHorizontal5Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraHorizontal5Icon()
        {
            InitializeComponent();
        }
    }
}
