/*
 * A camera's connection state as this program sees it.
 */
namespace RoleSettingApp.Models.States;

public enum CameraState
{
    Initial,
    Connecting,
    Connectable,
    Unconnectable,
    Standby,
    SwitchStandby,
    SwitchIdle,
    Unknown
}
