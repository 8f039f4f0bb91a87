/*
 * Code-behind for an icon control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

public partial class ZoomTeleIcon: UserControl
{
    public ZoomTeleIcon()
    {
        InitializeComponent();
    }
}
