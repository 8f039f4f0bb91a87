/*
 * Carries the virtual cameras read from the EdgeBox.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class McoVirtualCamerasChangedAction : IAction
{
    public List<VirtualCamera> VirtualCameraList { get; set; } = new();
}
