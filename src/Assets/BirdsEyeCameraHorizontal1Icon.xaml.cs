/*
 * BirdsEyeCameraHorizontal1Icon adds no properties or behaviour; its constructor only loads the
 * XAML visual tree.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// BirdsEyeCameraHorizontal1Icon.xaml の相互作用ロジック
/// </summary>
public partial class BirdsEyeCameraHorizontal1Icon : UserControl
{
    public BirdsEyeCameraHorizontal1Icon()
    {
        InitializeComponent();
    }
}
