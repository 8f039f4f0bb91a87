/*
 * The contents of SystemInfo.json: the EdgeBox connection settings, null when none were saved.
 */
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Middlewares
{
    public class SystemInformation
    {
        public SystemConnection? ConnectionSetting { get; set; }
    }
}
