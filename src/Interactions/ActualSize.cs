/*
 * The rendered width and height of an element, handed to a command when its size changes.
 */
namespace RoleSettingApp.Interactions;

public class ActualSize
{
    public double Width { get; set; }

    public double Height { get; set; }
}
