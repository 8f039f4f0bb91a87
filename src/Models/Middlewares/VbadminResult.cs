/*
 * The result of reading a camera's admin configuration: the parameters by name, with the reply's
 * status.
 */
using System.Collections.Generic;
using System.Net;

namespace RoleSettingApp.Models.Middlewares
{
    public class VbadminResult
    {
        public VbadminResult(bool isSuccess, Dictionary<string, string>? configParams, HttpStatusCode statusCode, string macAddress, bool isTimeout)
        {
            IsSuccess = isSuccess;
            ConfigParams = configParams;
            StatusCode = statusCode;
            MacAddress = macAddress;
            IsTimeout = isTimeout;
        }

        public bool IsSuccess { get; }
        public Dictionary<string, string>? ConfigParams { get; }
        public HttpStatusCode StatusCode { get; }
        public string MacAddress { get; }
        public bool IsTimeout { get; }
    }
}
