/*
 * Vertical camera icon that inherits the base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraVertical4Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraVertical4Icon()
        {
            InitializeComponent();
        }
    }
}
