/*
 * Carries the result of fetching a camera's connection info: an acquired flag, the MAC address and
 * the standby status.
 */
using static RoleSettingApp.Models.States.Standby;

namespace RoleSettingApp.Models.Middlewares;

public class InfoConnectionResult
{
    public bool Acquired { get; set; }
    public string MacAddress { get; set; }
    public Status StandbyStatus { get; set; }
}
