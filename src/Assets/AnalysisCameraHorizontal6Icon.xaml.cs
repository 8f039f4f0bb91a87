/*
 * Camera icon that inherits the three base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraHorizontal6Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraHorizontal6Icon()
        {
            InitializeComponent();
        }
    }
}
