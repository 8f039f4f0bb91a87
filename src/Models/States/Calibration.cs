/*
 * Groups calibration inputs: baseline distance, markers, camera and overhead-camera point lists,
 * floor marker and flip mode.
 */
using System.Collections.Generic;
using System.Linq;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.States
{
    public class Calibration
    {

        /// <summary>
        /// JsonIgnore leaves the result out of serialized output.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public RoleSettingApp.Models.States.CalibrationResult? CalibrationResult { get; set; }

        public int BaselineDistance { get; set; } = 200;

        /// <summary>
        /// Defaults to five markers, Ids 1 to 5, all positioned at 0, 0, 0.
        /// </summary>
        public List<RoleSettingApp.Models.States.Marker> Markers { get; set; } = System.Linq.Enumerable.Range(1, 5).Select(id => new RoleSettingApp.Models.States.Marker { Id = id, Position = new RoleSettingApp.Models.States.Position { X = 0, Y = 0, Z = 0 } }).ToList();

        public List<RoleSettingApp.Models.States.CalibrationCamera>? Cameras { get; set; }

        public List<RoleSettingApp.Models.States.CalibrationCamera>? OverheadCameras { get; set; }

        /// <summary>
        /// Defaults to 1, the Id of the first default marker.
        /// </summary>
        public int FloorMarkerId { get; set; } = 1;

        public FlipMode FlipMode { get; set; }
    }
}
