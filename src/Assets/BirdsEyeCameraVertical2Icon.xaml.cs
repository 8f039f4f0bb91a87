/*
 * BirdsEyeCameraVertical2Icon has no state; InitializeComponent in the constructor supplies its
 * entire appearance.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// BirdsEyeCameraVertical2Icon.xaml の相互作用ロジック
/// </summary>
public partial class BirdsEyeCameraVertical2Icon : UserControl
{
    public BirdsEyeCameraVertical2Icon()
    {
        InitializeComponent();
    }
}
