/*
 * The tilt button direction, or stop.
 */
namespace RoleSettingApp.Actions;

public enum TiltParameter
{
    None,
    Up,
    Down,
    Stop
}
