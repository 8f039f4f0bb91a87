/*
 * The parts of an HTTP response HttpCommunication reads.
 */
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;

namespace RoleSettingApp.Models;

public interface IDelegateHttpResponseMessage
{
    bool IsSuccessStatusCode { get; }

    HttpStatusCode StatusCode { get; }

    HttpResponseHeaders Headers { get; }

    SocketError SocketError { get; }

    bool IsTimeout { get; }

    Task<Stream> ReadAsStreamAsync();

    Task<string> ReadAsStringAsync();
}
