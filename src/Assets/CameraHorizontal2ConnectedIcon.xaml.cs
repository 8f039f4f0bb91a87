/*
 * CameraHorizontal2ConnectedIcon keeps no state; InitializeComponent in the constructor builds its
 * whole appearance from markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal2ConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal2ConnectedIcon : UserControl
{
    public CameraHorizontal2ConnectedIcon()
    {
        InitializeComponent();
    }
}
