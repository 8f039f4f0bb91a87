/*
 * A Redux action naming a failed camera by ID and by which list it belongs to.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class CameraConnectFailedFromCameraIdAction: IAction
{
    public int Id { get; set; }
    public required bool IsOverheadCam { get; set; }
}
