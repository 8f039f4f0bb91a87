/*
 * Holds the single edge device connection shared by the whole program. CreateEdgeBoxProtocol
 * either makes it or retargets the existing one, GetEdgeBoxProtocol returns it, and
 * RemoveEdgeBoxProtocol drops it, after which Get returns null until Create runs again.
 */
using System;

namespace RoleSettingApp.Models.Middlewares;

public class EdgeBoxProtocolFactory : IEdgeBoxProtocolFactory
{
    public static EdgeBoxProtocolFactory Instance { get; } = new ();
    private EdgeBoxProtocol _edgeBox;

    private EdgeBoxProtocolFactory()
    {
    }

    public bool ExistsEdgeBoxProtocol()
    {
        return _edgeBox != null;
    }

    public void CreateEdgeBoxProtocol(string host, uint port)
    {
        // An existing connection keeps its HttpCommunication, its 12 second timeout and IsSsl;
        // only host and port change.
        if (ExistsEdgeBoxProtocol())
        {
            _edgeBox.Host = host;
            _edgeBox.PortNo = port;
            return;
        }

        HttpCommunication http = new HttpCommunication();
        http.Client.Timeout = TimeSpan.FromSeconds(12);
        _edgeBox = new Webview() { Http = http, Host = host, IsSsl = false, PortNo = port };
    }

    public EdgeBoxProtocol GetEdgeBoxProtocol()
    {
        return _edgeBox;
    }

    public void RemoveEdgeBoxProtocol()
    {
        _edgeBox = null;
    }
}
