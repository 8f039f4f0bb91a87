/*
 * The contents of StageAndNoTrackAreaInfo.json: the stage and the no-track areas.
 */
using RoleSettingApp.Models.States;
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public class StageAndNoTrackAreaSetting
    {
        public Stage Stage { get; set; } = new();
        public List<NoTrackArea> NoTrackAreas { get; set; } = [];
    }
}
