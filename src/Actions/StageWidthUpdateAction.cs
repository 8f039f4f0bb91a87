/*
 * Carries the stage width entered by the user.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class StageWidthUpdateAction : IAction
{
    public int Width { get; set; }
}
