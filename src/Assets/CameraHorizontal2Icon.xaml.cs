/*
 * CameraHorizontal2Icon is markup only; its look is changed in XAML, not here.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal2Icon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal2Icon : UserControl
{
    public CameraHorizontal2Icon()
    {
        InitializeComponent();
    }
}
