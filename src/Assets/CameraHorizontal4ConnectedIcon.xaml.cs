/*
 * CameraHorizontal4ConnectedIcon is purely visual; InitializeComponent creates everything it
 * displays from its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal4ConnectedIcon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal4ConnectedIcon : UserControl
{
    public CameraHorizontal4ConnectedIcon()
    {
        InitializeComponent();
    }
}
