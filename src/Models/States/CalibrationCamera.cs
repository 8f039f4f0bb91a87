/*
 * Pairs a camera Id, default 1, with an optional list of pan-tilt points.
 */
namespace RoleSettingApp.Models.States
{
    public class CalibrationCamera
    {
        public int Id { get; set; } = 1;

        public System.Collections.Generic.List<RoleSettingApp.Models.States.PanTiltPoint>? Points { get; set; }
    }
}
