/*
 * BirdsEyeCameraVertical1Icon exposes nothing extra; constructing it just loads its XAML-defined
 * appearance.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// BirdsEyeCameraVertical1Icon.xaml の相互作用ロジック
/// </summary>
public partial class BirdsEyeCameraVertical1Icon : UserControl
{
    public BirdsEyeCameraVertical1Icon()
    {
        InitializeComponent();
    }
}
