/*
 * Carries the roles read from the EdgeBox.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class McoRolesChangedAction : IAction
{
    public List<Role> RoleList { get; set; } = new();
}
