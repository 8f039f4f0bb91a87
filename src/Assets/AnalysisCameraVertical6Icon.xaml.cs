/*
 * Vertical camera icon that inherits the base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraVertical6Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraVertical6Icon()
        {
            InitializeComponent();
        }
    }
}
