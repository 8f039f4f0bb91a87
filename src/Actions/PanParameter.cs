/*
 * The pan button direction, or stop.
 */
namespace RoleSettingApp.Actions;

public enum PanParameter
{
    None,
    Left,
    Right,
    Stop
}
