/*
 * ArrowRightIcon is markup only; without the InitializeComponent call it would render empty.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// ArrowRightIcon.xaml の相互作用ロジック
/// </summary>
public partial class ArrowRightIcon : UserControl
{
    public ArrowRightIcon()
    {
        InitializeComponent();
    }
}
