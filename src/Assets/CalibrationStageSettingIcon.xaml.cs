/*
 * CalibrationStageSettingIcon defines no properties; its constructor only builds the visual tree
 * from XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CalibrationStageSettingIcon.xaml の相互作用ロジック
/// </summary>
public partial class CalibrationStageSettingIcon : UserControl
{
    public CalibrationStageSettingIcon()
    {
        InitializeComponent();
    }
}
