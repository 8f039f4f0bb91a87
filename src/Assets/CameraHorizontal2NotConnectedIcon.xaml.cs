/*
 * CameraHorizontal2NotConnectedIcon defines no members beyond its constructor, which loads the
 * XAML that renders it.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal2NotConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal2NotConnectedIcon : UserControl
{
    public CameraHorizontal2NotConnectedIcon()
    {
        InitializeComponent();
    }
}
