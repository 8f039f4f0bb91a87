/*
 * A Redux action carrying the FlipMode value chosen by the user.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class FlipModeUpdateAction: IAction
{
    public FlipMode FlipMode { get; set; }
}
