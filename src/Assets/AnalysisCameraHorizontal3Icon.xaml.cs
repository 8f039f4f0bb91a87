/*
 * Camera icon that inherits the three base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraHorizontal3Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraHorizontal3Icon()
        {
            InitializeComponent();
        }
    }
}
