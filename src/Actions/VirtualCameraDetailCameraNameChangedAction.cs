/*
 * Renames a virtual camera.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class VirtualCameraDetailCameraNameChangedAction : IAction
{
    public int Id { get; set; }

    public string CameraName { get; set; } = string.Empty;
}
