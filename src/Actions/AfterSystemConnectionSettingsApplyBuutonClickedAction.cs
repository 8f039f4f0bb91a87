/*
 * Follows the EdgeBox connection settings apply, so the settings are saved.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class AfterSystemConnectionSettingsApplyBuutonClickedAction : IAction
{
}
