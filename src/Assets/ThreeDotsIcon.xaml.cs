/*
 * Code-behind for an icon whose base class comes from its XAML part; it only loads that content.
 */
namespace RoleSettingApp.Assets;

public partial class ThreeDotsIcon
{
    public ThreeDotsIcon()
    {
        InitializeComponent();
    }
}
