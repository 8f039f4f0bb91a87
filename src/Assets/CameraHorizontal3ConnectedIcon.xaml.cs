/*
 * CameraHorizontal3ConnectedIcon carries no logic; constructing it simply builds its visual tree
 * from XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal3ConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal3ConnectedIcon : UserControl
{
    public CameraHorizontal3ConnectedIcon()
    {
        InitializeComponent();
    }
}
