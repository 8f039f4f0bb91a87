/*
 * Holds a pan and tilt pair, with id 1 and zeros by default.
 */
namespace RoleSettingApp.Models.States;

public class PanTiltPoint
{
    public int Id { get; set; } = 1;
    public int? Pan { get; set; } = 0;
    public int? Tilt { get; set; } = 0;
    
}
