/*
 * AnalysisSubIcon has no logic of its own; construction only loads its XAML-declared visuals.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// AnalysisSubIcon.xaml の相互作用ロジック
/// </summary>
public partial class AnalysisSubIcon : UserControl
{
    public AnalysisSubIcon()
    {
        InitializeComponent();
    }
}
