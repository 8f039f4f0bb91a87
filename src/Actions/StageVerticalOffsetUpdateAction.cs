/*
 * Carries the stage vertical offset entered by the user.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class StageVerticalOffsetUpdateAction : IAction
{
    public int VerticalOffset { get; set; }
}
