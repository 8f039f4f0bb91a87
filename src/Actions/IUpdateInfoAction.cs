/*
 * An action that updates a camera's pan, tilt or zoom information, keyed by MAC address.
 */
using Redux;

namespace RoleSettingApp.Actions;

public interface IUpdateInfoAction : IAction
{
    string MacAddress { get; }
}
