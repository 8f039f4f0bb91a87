/*
 * The IP version a connection uses.
 */
namespace RoleSettingApp.Models;

public enum ConnectionIpType
{
    V4,
    V6,
    AutoIp
}
