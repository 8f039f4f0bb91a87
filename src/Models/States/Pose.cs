/*
 * Holds one pose device's id, connection status, address and nullable pan and tilt values.
 */
namespace RoleSettingApp.Models.States;

public class Pose
{
    public int Id { get; set; }
    public PoseDeviceConnectionStatus? ConnectionStatus { get; set; }
    public IpAddress? Address { get; set; }
    public int? Pan { get; set; }
    public int? Tilt { get; set; }
}
