/*
 * Creates, gives and removes the one EdgeBox protocol.
 */
namespace RoleSettingApp.Models.Middlewares;

public interface IEdgeBoxProtocolFactory
{
    bool ExistsEdgeBoxProtocol();

    void CreateEdgeBoxProtocol(string host, uint port);

    EdgeBoxProtocol GetEdgeBoxProtocol();

    void RemoveEdgeBoxProtocol();
}
