/*
 * CameraHorizontal4NotConnectedIcon defines nothing besides a constructor that builds its
 * appearance from XAML markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal4NotConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal4NotConnectedIcon : UserControl
{
    public CameraHorizontal4NotConnectedIcon()
    {
        InitializeComponent();
    }
}
