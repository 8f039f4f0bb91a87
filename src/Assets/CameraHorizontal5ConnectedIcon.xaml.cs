/*
 * CameraHorizontal5ConnectedIcon keeps no state; constructing it only loads the XAML that defines
 * how it looks.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal5ConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal5ConnectedIcon : UserControl
{
    public CameraHorizontal5ConnectedIcon()
    {
        InitializeComponent();
    }
}
