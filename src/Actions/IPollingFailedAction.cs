/*
 * An action telling that polling a camera failed.
 */
using Redux;

namespace RoleSettingApp.Actions;

public interface IPollingFailedAction : IAction
{
    string? MacAddress { get; }
}
