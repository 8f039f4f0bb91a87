/*
 * CameraHorizontal1Icon adds no behaviour; the constructor only loads its XAML-declared visuals.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// CameraHorizontal1Icon.xaml の相互作用ロジック
/// </summary>
public partial class CameraHorizontal1Icon : UserControl
{
    public CameraHorizontal1Icon()
    {
        InitializeComponent();
    }
}
