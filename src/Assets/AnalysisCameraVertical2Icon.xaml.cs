/*
 * Vertical camera icon that inherits the base brushes and loads its XAML in the constructor.
 */
namespace RoleSettingApp.Assets
{
    public partial class AnalysisCameraVertical2Icon : AnalysisCameraIconBase
    {
        public AnalysisCameraVertical2Icon()
        {
            InitializeComponent();
        }
    }
}
