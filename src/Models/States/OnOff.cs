/*
 * An on/off switch, such as tally lock or auto control.
 */
namespace RoleSettingApp.Models.States;

public enum OnOff
{
    Off = 0,
    On = 1
}
