/*
 * Builds the requests that probe whether a camera, or a session on it, is alive.
 */
namespace RoleSettingApp.Models.Middlewares
{
    public interface IMonitorAlive
    {
        CameraProtocol.Query CreateMonitorAliveQuery(string? sessionId);

        CameraProtocol.Query CreateMonitorSessionAliveQuery(string sessionId);

        string GetPath();
    }
}
