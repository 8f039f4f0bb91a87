/*
 * CameraHorizontal4Icon holds no logic; its constructor only loads the XAML visuals.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal4Icon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal4Icon : UserControl
{
    public CameraHorizontal4Icon()
    {
        InitializeComponent();
    }
}
