/*
 * CameraHorizontal5Icon is markup only; without its InitializeComponent call it would show
 * nothing.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal5Icon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal5Icon : UserControl
{
    public CameraHorizontal5Icon()
    {
        InitializeComponent();
    }
}
