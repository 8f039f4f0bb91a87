/*
 * Tells that a camera's video fetch failed.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class FetchImageFailedAction : IAction
{
    public string MacAddress { get; set; } = string.Empty;
}
