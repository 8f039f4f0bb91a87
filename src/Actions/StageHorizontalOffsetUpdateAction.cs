/*
 * Carries the stage horizontal offset entered by the user.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class StageHorizontalOffsetUpdateAction : IAction
{
    public int HorizontalOffset { get; set; }
}
