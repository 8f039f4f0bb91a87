/*
 * ArrowDownIcon carries no logic; its constructor just loads the markup-defined visuals.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// ArrowDownIcon.xaml の相互作用ロジック
/// </summary>
public partial class ArrowDownIcon : UserControl
{
    public ArrowDownIcon()
    {
        InitializeComponent();
    }
}
