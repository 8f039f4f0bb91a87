/*
 * Tells that a camera's video fetch started.
 */
using Redux;

namespace RoleSettingApp.Actions;

public class ImageFetchingAction : IAction
{
    public string MacAddress { get; set; } = string.Empty;
}
