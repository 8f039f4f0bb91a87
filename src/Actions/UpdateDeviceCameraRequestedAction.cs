/*
 * A Redux action that pairs cameras to modify with the IDs of cameras to remove.
 */
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.Actions;

public class UpdateDeviceCameraRequestedAction: IAction
{
    public List<Camera> ModifyList { get; set; }

    public List<int> RemoveList { get; set; }
}
