/*
 * Holds the address of a system connection, with port 50080 by default.
 */
namespace RoleSettingApp.Models.States;

public class SystemConnection
{
    public IpAddress? Address { get; set; }
    public int PortNo { get; set; } = 50080;
}
