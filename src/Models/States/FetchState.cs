/*
 * The state of a camera's video fetch.
 */
namespace RoleSettingApp.Models.States;

public enum FetchState
{
    Unconnected,
    Connecting,
    Fetching,
    Fetched,
    Standby,
    SwitchStandby,
    SwitchIdle,
    Restored
}
