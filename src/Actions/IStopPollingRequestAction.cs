/*
 * An action asking to stop polling a camera.
 */
using Redux;

namespace RoleSettingApp.Actions;

public interface IStopPollingRequestAction : IAction
{
    string? MacAddress { get; }
}
