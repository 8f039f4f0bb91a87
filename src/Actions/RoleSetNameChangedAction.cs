/*
 * Renames a role set.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class RoleSetNameChangedAction : IAction
{
    public int RoleSetId { get; set; }

    public string RoleSetName { get; set; } = string.Empty;
}
