/*
 * CameraHorizontal3Icon adds nothing to UserControl except loading its XAML-defined visuals.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal3Icon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal3Icon : UserControl
{
    public CameraHorizontal3Icon()
    {
        InitializeComponent();
    }
}
