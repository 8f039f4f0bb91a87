/*
 * Probes a camera by reading its hardware address, on a session when one is given. The container
 * gives it under the name "MonitorAliveInformation".
 */
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public class MonitorAliveInformation : IMonitorAlive
    {
        public CameraProtocol.Query CreateMonitorAliveQuery(string? sessionId)
        {
            var parameters = new Dictionary<string, string> { { "item", "s.hardware.address" } };
            if (!string.IsNullOrEmpty(sessionId))
            {
                parameters.Add("s", sessionId);
            }
            return new CameraProtocol.Query { Command = "info", Parameters = parameters };
        }

        public CameraProtocol.Query CreateMonitorSessionAliveQuery(string sessionId) => CreateMonitorAliveQuery(sessionId);

        public string GetPath() => "-wvhttp-01-";
    }
}
