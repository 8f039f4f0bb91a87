/*
 * Carries the stage height entered by the user.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class StageHeightUpdateAction : IAction
{
    public int Height { get; set; }
}
