/*
 * The shape of a no-track area.
 */
namespace RoleSettingApp.Models.States;

public enum Shape
{
    None,
    Rectangle,
    Circle
}
