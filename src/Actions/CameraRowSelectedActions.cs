/*
 * Carries the camera number selected in a camera list, or null for none.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class CameraRowSelectedActions : IAction
{
    public int? SelectedCameraNo { get; set; }
}
