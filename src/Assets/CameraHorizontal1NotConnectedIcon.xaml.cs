/*
 * CameraHorizontal1NotConnectedIcon has no logic; every visual it shows comes from the XAML loaded
 * in its constructor.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal1NotConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal1NotConnectedIcon : UserControl
{
    public CameraHorizontal1NotConnectedIcon()
    {
        InitializeComponent();
    }
}
