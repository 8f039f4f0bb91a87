/*
 * Asks to save the edited role sets, virtual cameras and roles.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class RoleSetSettingSaveRequestedAction : IAction
{
    public List<RoleSet> RoleSetList { get; set; } = new();

    public List<VirtualCamera> VirtualCameraList { get; set; } = new();

    public List<Role> RoleList { get; set; } = new();
}
