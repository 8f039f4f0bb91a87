/*
 * What a camera's video tile shows.
 */
namespace RoleSettingApp.ViewModels;

public enum VideoStatus
{
    Unset,
    Unconnected,
    Connecting,
    Video,
    Standby,
    SwitchStandby,
    CaptureUnsupported
}
