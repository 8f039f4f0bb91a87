/*
 * Marks the action dispatched when the main window closes.
 */
using Redux;

namespace RoleSettingApp.Actions;

public interface IWindowClosingAction : IAction
{
}
