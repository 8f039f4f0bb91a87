/*
 * Carries the role selected in the role list.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class RoleRowSelectedActions : IAction
{
    public Role? Value { get; set; }
}
