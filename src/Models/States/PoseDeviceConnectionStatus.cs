/*
 * A pose device's connection state.
 */
namespace RoleSettingApp.Models.States;

public enum PoseDeviceConnectionStatus
{
    Disconnected,
    Connected
}
