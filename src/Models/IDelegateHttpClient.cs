/*
 * The HTTP client calls HttpCommunication makes, so that a client can stand behind it.
 */
using System.Net.Http;
using System.Net.Security;

namespace RoleSettingApp.Models;

public interface IDelegateHttpClient
{
    TimeSpan Timeout { get; set; }

    SslPolicyErrors SslPolicyErrors { get; set; }

    Task<HttpResponseMessage> GetAsync(string url);

    Task<HttpResponseMessage> GetAsync(string url, CancellationToken token);

    Task<HttpResponseMessage> PostAsync(string url, HttpContent content);

    Task<HttpResponseMessage> DeleteAsync(string url);

    Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption option, CancellationToken token);
}
