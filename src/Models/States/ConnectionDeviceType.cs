/*
 * Camera kinds; the wire names are the member names.
 */
namespace RoleSettingApp.Models.States;

public enum ConnectionDeviceType
{
    None = 0,
    REMOTE_CAMERA,
    CEOS,
    VIDEO_CAMERA,
    SYSTEM_CAMERA,
    Rtsp,
    StreamingServer,
    Evcam
}
