/*
 * Holds the result of opening a session: the raw fetch result and session ID. IsTimeout is true
 * only for HTTP 408.
 */
namespace RoleSettingApp.Models.Middlewares;

public class OpenResult
{
    public HttpCommunication.FetchResult FetchResult { get; set; }

    public string SessionID { get; set; }

    public bool IsTimeout => FetchResult.StatusCode == System.Net.HttpStatusCode.RequestTimeout;

    public bool IsEnabled { get; set; }
}
