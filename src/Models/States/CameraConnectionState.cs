/*
 * A camera's connection state as the EdgeBox reports it.
 */
namespace RoleSettingApp.Models.States;

public enum CameraConnectionState
{
    None,
    Connected,
    Disconnected,
    Standby,
    Unauthorized
}
