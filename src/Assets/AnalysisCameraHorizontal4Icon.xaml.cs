/*
 * Camera icon that inherits the three base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraHorizontal4Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraHorizontal4Icon()
        {
            InitializeComponent();
        }
    }
}
