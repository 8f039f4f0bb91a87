/*
 * Carries the role sets read from the EdgeBox.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class McoRoleSetsChangedAction : IAction
{
    public List<RoleSet> RoleSetList { get; set; } = new();
}
