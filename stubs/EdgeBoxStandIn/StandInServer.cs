// Stand-in server for the EdgeBox and its PTZ cameras, which can't be had here: one HTTP listener on 127.0.0.1 for
// the EdgeBox API and one for each camera on its loopback address, started and stopped in-process (tests) or by
// Program.
using System.Net;
using System.Net.Sockets;

namespace EdgeBoxStandIn;

/// <summary>
/// Listens on http://127.0.0.1:{edgeBoxPort}/-wvedge-/ for the EdgeBox and on http://{camera.Address}:{camera.Port}/
/// for each camera; EdgeBox and Cameras hold what they were sent.
/// </summary>
public sealed class StandInServer : IDisposable
{
    private readonly Dictionary<int, HttpListener> _listeners = new();
    private readonly CancellationTokenSource _stopping = new();

    public StandInServer(int edgeBoxPort, IEnumerable<CameraState> cameras)
    {
        EdgeBoxPort = edgeBoxPort;
        Cameras = cameras.ToList();
        EdgeBox = new EdgeBoxState(Cameras);
    }

    public int EdgeBoxPort { get; }

    public EdgeBoxState EdgeBox { get; }

    public IReadOnlyList<CameraState> Cameras { get; }

    public CameraState Camera(int port) => Cameras.Single(camera => camera.Port == port);

    /// <summary>A loopback port free at the time of the call.</summary>
    public static int GetFreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Start()
    {
        Listen("127.0.0.1", EdgeBoxPort, (context, _) => EdgeBox.HandleAsync(context));
        foreach (var camera in Cameras)
        {
            camera.AnsweringChanged = isAnswering =>
            {
                if (isAnswering)
                {
                    Listen(camera.Address, camera.Port, camera.HandleAsync);
                }
                else
                {
                    Close(camera.Port);
                }
            };
            if (camera.IsAnswering)
            {
                Listen(camera.Address, camera.Port, camera.HandleAsync);
            }
        }
    }

    /// <summary>Ends the open info streams and closes every listener.</summary>
    public void Stop()
    {
        _stopping.Cancel();
        foreach (var camera in Cameras)
        {
            camera.AnsweringChanged = null;
        }
        lock (_listeners)
        {
            foreach (var listener in _listeners.Values)
            {
                listener.Close();
            }
            _listeners.Clear();
        }
    }

    public void Dispose() => Stop();

    private void Listen(string address, int port, Func<HttpListenerContext, CancellationToken, Task> handle)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://{address}:{port}/");
        listener.Start();
        lock (_listeners)
        {
            _listeners[port] = listener;
        }
        _ = AcceptAsync(listener, handle);
    }

    private void Close(int port)
    {
        lock (_listeners)
        {
            if (_listeners.Remove(port, out var listener))
            {
                listener.Close();
            }
        }
    }

    private async Task AcceptAsync(HttpListener listener, Func<HttpListenerContext, CancellationToken, Task> handle)
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            _ = Task.Run(async () =>
            {
                try
                {
                    await handle(context, _stopping.Token);
                }
                catch (Exception)
                {
                    // The client went away, or the request could not be read: drop the connection.
                    context.Response.Abort();
                }
            });
        }
    }
}
