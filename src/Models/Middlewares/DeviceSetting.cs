/*
 * Holds a full device configuration: cameras, MCO cameras, overhead cameras and calibration, each
 * initialized so none starts null.
 */
using RoleSettingApp.Models.States;
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public class DeviceSetting
    {
        public List<Camera> Cameras { get; set; } = [];
        public List<McoCamera> McoCameras { get; set; } = [];
        public List<Camera> OverheadCameras { get; set; } = [];
        public Calibration Calibration { get; set; } = new();
    }
}
