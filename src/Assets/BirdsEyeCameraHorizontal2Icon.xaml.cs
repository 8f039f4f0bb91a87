/*
 * BirdsEyeCameraHorizontal2Icon is purely visual: InitializeComponent builds everything it shows
 * from its XAML markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// BirdsEyeCameraHorizontal2Icon.xaml の相互作用ロジック
/// </summary>
public partial class BirdsEyeCameraHorizontal2Icon : UserControl
{
    public BirdsEyeCameraHorizontal2Icon()
    {
        InitializeComponent();
    }
}
