/*
 * Code-behind for an icon control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

public partial class UnsupportedIcon: UserControl
{
    public UnsupportedIcon()
    {
        InitializeComponent();
    }
}
