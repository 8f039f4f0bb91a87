/*
 * A camera's tally lamp mode.
 */
namespace RoleSettingApp.Models.States;

public enum TallyLampState
{
    None,
    Preview,
    Program
}
