/*
 * CameraHorizontal3NotConnectedIcon has no state or behaviour; its constructor only loads the
 * markup that draws it.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal3NotConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal3NotConnectedIcon : UserControl
{
    public CameraHorizontal3NotConnectedIcon()
    {
        InitializeComponent();
    }
}
