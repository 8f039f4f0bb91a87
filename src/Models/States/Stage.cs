/*
 * Holds the stage size and offset, 500 by 400 at -100, -100 by default.
 */
namespace RoleSettingApp.Models.States;

public class Stage
{
    public int Width { get; set; } = 500;
    public int Height { get; set; } = 400;
    public int HorizontalOffset { get; set; } = -100;
    public int VerticalOffset { get; set; } = -100;
    
}
