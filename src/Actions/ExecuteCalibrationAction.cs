/*
 * A Redux action that bundles the three calibration inputs; distance and marker ID are zero unless
 * set.
 */
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Actions;

public class ExecuteCalibrationAction: IAction
{
    public int Distance { get; set; } = 0;

    public int FloorMarkerId { get; set; } = 0;

    public FlipMode FlipMode { get; set; }
}
