/*
 * The zoom button direction, or stop.
 */
namespace RoleSettingApp.Actions;

public enum ZoomParameter
{
    None,
    Tele,
    Wide,
    Stop
}
