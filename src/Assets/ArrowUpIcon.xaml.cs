/*
 * ArrowUpIcon adds no behaviour; the constructor builds its visual tree from XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// ArrowUpIcon.xaml の相互作用ロジック
/// </summary>
public partial class ArrowUpIcon : UserControl
{
    public ArrowUpIcon()
    {
        InitializeComponent();
    }
}
