/*
 * Camera icon that inherits the three base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraHorizontal1Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraHorizontal1Icon()
        {
            InitializeComponent();
        }
    }
}
