/*
 * Sets whether the video frame rate is limited.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class FpsLimitedSettingAction : IAction
{
    public bool IsFpsLimited { get; set; }
}
