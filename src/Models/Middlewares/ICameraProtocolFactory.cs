/*
 * Creates, finds and removes the camera protocols, one per camera MAC address.
 */
using System.Collections.Generic;
using System.Threading;

namespace RoleSettingApp.Models.Middlewares;

public interface ICameraProtocolFactory
{
    bool ExistsCameraProtocol(string macAddress);

    CameraProtocol CreateCameraProtocol(string host, string user, string pass, bool isGuest, bool isSsl, uint port, string macAddress, SynchronizationContext context, bool isSave = true);

    CameraProtocol GetCameraProtocol(string macAddress);

    void RemoveCameraProtocol(string macAddress);

    void ClearCameraProtocols();

    List<string> GetCameraProtocolKeys();

    CameraProtocol RecreateCameraProtocol(string host, string user, string pass, bool isGuest, bool isSsl, uint port, string macAddress, SynchronizationContext context);
}
