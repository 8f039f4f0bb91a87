/*
 * Describes a no-track area by shape and size, defaulting to id 1, 150 by 150, at zero offsets.
 */
namespace RoleSettingApp.Models.States;
public class NoTrackArea
{
    public int Id { get; set; } = 1;
    public Shape Shape { get; set; }
    public int Width { get; set; } = 150;
    public int Height { get; set; } = 150;
    public int HorizontalOffset { get; set; }
    public int VerticalOffset { get; set; }
}
