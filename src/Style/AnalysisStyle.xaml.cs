/*
 * Code-behind class for the style resource dictionary, with an empty constructor.
 */
using System.Windows;

namespace RoleSettingApp.Style
{
    public partial class AnalysisStyle : ResourceDictionary
    {
        public AnalysisStyle()
        {
        }
    }
}
