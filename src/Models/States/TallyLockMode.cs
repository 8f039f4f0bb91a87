/*
 * What a tally lock holds: the target size, the zoom, or pan, tilt and zoom.
 */
namespace RoleSettingApp.Models.States;

public enum TallyLockMode
{
    Size,
    Zoom,
    Ptz
}
