/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

public partial class SystemConnectionSettings: UserControl
{
    public SystemConnectionSettings()
    {
        InitializeComponent();
    }
}
