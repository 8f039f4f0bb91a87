/*
 * A Redux action that toggles the detection overlay; it stays visible unless set.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class UpdateIsDetectionVisualizationVisibleAction: IAction
{
    public bool IsVisible { get; set; } = true;
}
