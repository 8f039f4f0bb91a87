/*
 * The EdgeBox settings a set command writes.
 */
namespace RoleSettingApp.Models.States;

public enum SetCommandType
{
    Cameras,
    McoCameras,
    OverheadCameras,
    RoleSets,
    VirtualCameras,
    Roles,
    McoSettings
}
