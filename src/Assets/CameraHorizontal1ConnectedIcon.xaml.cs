/*
 * CameraHorizontal1ConnectedIcon holds no logic or state; its constructor just loads the XAML that
 * draws it.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal1ConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal1ConnectedIcon : UserControl
{
    public CameraHorizontal1ConnectedIcon()
    {
        InitializeComponent();
    }
}
