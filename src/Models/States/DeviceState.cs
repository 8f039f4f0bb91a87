/*
 * Gathers device data: main and overhead cameras, their pan-tilt-zoom info, poses, the result of a
 * camera set command, and two overhead-position flags. A copy constructor builds a new state that
 * points at the same lists and result object as the source.
 */
using System.Collections.Generic;
using System.Text.Json;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.States
{
    public class DeviceState
    {
        /// <summary>
        /// Every list starts empty rather than null.
        /// </summary>
        public List<Camera> Cameras { get; set; } = new();

        public SetCommandResult CamerasResult { get; set; } = new();

        public List<Camera> OverheadCameras { get; set; } = new();

        public List<PtzInfo> PtzInfos { get; set; } = new();

        public List<PtzInfo> OverheadPtzInfos { get; set; } = new();

        public List<RoleSettingApp.Models.States.Pose> Poses { get; set; } = new();

        /// <summary>
        /// Both flags start false.
        /// </summary>
        public bool OverheadCamerasPositionHasDifference { get; set; }

        public bool HasOverheadCamerasPosition { get; set; }

        public DeviceState()
        {
        }
        /// <summary>
        /// Assigns references only, so both states share every list and the result object; a null
        /// source keeps the empty defaults.
        /// </summary>
        public DeviceState(RoleSettingApp.Models.States.DeviceState instance)
        {
            if (instance is not null)
            {
                Cameras = instance.Cameras;
                CamerasResult = instance.CamerasResult;
                OverheadCameras = instance.OverheadCameras;
                PtzInfos = instance.PtzInfos;
                Poses = instance.Poses;
                OverheadPtzInfos = instance.OverheadPtzInfos;
                OverheadCamerasPositionHasDifference = instance.OverheadCamerasPositionHasDifference;
                HasOverheadCamerasPosition = instance.HasOverheadCamerasPosition;
            }
        }

        private static System.Text.Json.JsonSerializerOptions _option = new()
        {
            WriteIndented = false,
            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase,
            ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles,
        };
    }
}
