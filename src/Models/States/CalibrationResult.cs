/*
 * Holds a calibration status and an optional last completion time.
 */
namespace RoleSettingApp.Models.States
{
    public class CalibrationResult
    {
        public RoleSettingApp.Models.States.CalibrationStatus Status { get; set; }

        public long? LastCompletedTime { get; set; }
    }
}
