/*
 * CalibrationIcon contains no logic; constructing it loads the shapes described by its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CalibrationIcon.xaml の相互作用ロジック
/// </summary>
public partial class CalibrationIcon : UserControl
{
    public CalibrationIcon()
    {
        InitializeComponent();
    }
}
