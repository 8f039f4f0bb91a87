/*
 * CalibrationIllustIcon is markup only, so changes to its look belong in the XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CalibrationIllustIcon.xaml の相互作用ロジック
/// </summary>
public partial class CalibrationIllustIcon : UserControl
{
    public CalibrationIllustIcon()
    {
        InitializeComponent();
    }
}
