/*
 * The constructor only runs InitializeComponent, so all of ArrowLeftIcon's appearance comes from
 * XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// ArrowLeftIcon.xaml の相互作用ロジック
/// </summary>
public partial class ArrowLeftIcon : UserControl
{
    public ArrowLeftIcon()
    {
        InitializeComponent();
    }
}
