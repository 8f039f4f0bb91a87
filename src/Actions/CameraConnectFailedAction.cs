/*
 * A Redux action naming, by MAC address, the camera that failed to connect.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class CameraConnectFailedAction: IAction
{
    public required string MacAddress { get; set; }
}
