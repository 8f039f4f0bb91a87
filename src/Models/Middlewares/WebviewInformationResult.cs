/*
 * The result of reading a camera's information items: the values by key, with the reply's status.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Security;

namespace RoleSettingApp.Models.Middlewares
{
    public class WebviewInformationResult
    {
        public WebviewInformationResult(bool isSuccess, Dictionary<string, string>? rawValues, HttpStatusCode statusCode, SslPolicyErrors sslPolicyErrors, bool isTimeout, bool isEnabled)
        {
            IsSuccess = isSuccess;
            RawValues = rawValues;
            StatusCode = statusCode;
            SslPolicyErrors = sslPolicyErrors;
            IsTimeout = isTimeout;
            IsEnabled = isEnabled;
        }

        public bool IsSuccess { get; }
        public Dictionary<string, string>? RawValues { get; }
        public HttpStatusCode StatusCode { get; }
        public SslPolicyErrors SslPolicyErrors { get; }
        public bool IsTimeout { get; }
        public bool IsEnabled { get; }
    }
}
