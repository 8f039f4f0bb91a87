/*
 * Vertical camera icon that inherits the base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraVertical1Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraVertical1Icon()
        {
            InitializeComponent();
        }
    }
}
