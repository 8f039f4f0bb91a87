/*
 * The contents of RoleInfo.json: role sets, virtual cameras, roles, the EdgeBox settings kept
 * locally, the composition adjustment method and the display unit.
 */
using RoleSettingApp.Models.States;
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public class RoleSetting
    {
        public List<RoleSet> RoleSets { get; set; } = [];
        public List<VirtualCamera> VirtualCameras { get; set; } = [];
        public List<Role> Roles { get; set; } = [];
        public McoSettings McoSettings { get; set; } = new();
        public AdjustmentMethod AdjustmentMethod { get; set; } = new();
        public DisplayUnitSettings DisplayUnitSettings { get; set; } = new();
    }
}
