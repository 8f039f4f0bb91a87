/*
 * A Redux action telling the store which camera list had a row selected.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class CalibrationCameraListRowSelectedAction: IAction
{
    public required bool IsOverheadCamera { get; set; }
}
