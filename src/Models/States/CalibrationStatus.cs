/*
 * The result of a calibration run.
 */
namespace RoleSettingApp.Models.States;

public enum CalibrationStatus
{
    Success,
    InvalidParam,
    NotOptimized,
    Failure
}
