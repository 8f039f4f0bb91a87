/*
 * The result of a camera alive probe.
 */
using System.Net.Security;

namespace RoleSettingApp.Models.Middlewares
{
    public class MonitorResult
    {
        public bool IsSuccess { get; set; }

        public bool IsSocketErrorConnectionReset { get; set; }

        public SslPolicyErrors SslPolicyErrors { get; set; }
    }
}
