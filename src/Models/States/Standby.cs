/*
 * Lists the standby states with explicit numbers from 0 to 4.
 */
namespace RoleSettingApp.Models.States;

public class Standby
{
    public enum Status
    {
        Idle = 0,
        SwitchStandby = 1,
        Standby = 2,
        SwitchIdle = 3,
        Unconnected = 4
    }
}
