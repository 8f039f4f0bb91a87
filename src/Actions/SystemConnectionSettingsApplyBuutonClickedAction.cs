/*
 * Carries the EdgeBox connection settings applied by the user.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class SystemConnectionSettingsApplyBuutonClickedAction : IAction
{
    public SystemConnection? Value { get; set; }
}
