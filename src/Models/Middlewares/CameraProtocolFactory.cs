/*
 * Keeps a process-wide registry that hands out one CameraProtocol per camera, keyed by MAC address
 * with colons removed and letters uppercased. It also keeps one HttpCommunication per full set of
 * connection parameters. Creating a protocol for a known MAC returns the stored one; otherwise a
 * WebviewProtocol is built and wired to a shared or new IPv4 channel with a 12-second timeout.
 * Recreating swaps in a fresh protocol but keeps the old IP type. Removal and clearing affect only
 * the protocol registry, never the HTTP channels.
 */
using System.Collections.Concurrent;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Middlewares;
public class CameraProtocolFactory : ICameraProtocolFactory
{
    public delegate Task TryConnect(string user, string pass, string host, bool isSSL, uint port, bool isGuest);

    /// <summary>
    /// Guards create and recreate, so check-then-add and remove-then-add each run as one step;
    /// lookups and removals use the concurrent dictionary without it.
    /// </summary>
    private readonly object _cameraListLockObject = new();

    private readonly ConcurrentDictionary<string, CameraProtocol> _cameraList = new();

    /// <summary>
    /// Keyed by GenerateUniqueString, so protocols with the same host, credentials, flags, port and
    /// MAC share one client and its cookies; nothing in this class removes an entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, HttpCommunication> _httpCommunicationDict = new();

    private CameraProtocolFactory()
    {
    }

    public static CameraProtocolFactory Instance { get; }
        = new CameraProtocolFactory();

    /// <summary>
    /// Returns false for null or empty input; otherwise it normalizes first, so "0a:1b" and "0A1B"
    /// find the same entry but "0a-1b" does not.
    /// </summary>
    public bool ExistsCameraProtocol(string macAddress)
    {
        if (string.IsNullOrEmpty(macAddress))
        {
            return false;
        }

        string convertedMacAddress = this.ConvertMacAddressToUppercaseNoSeparator(macAddress);
        return _cameraList.ContainsKey(convertedMacAddress);
    }

    public CameraProtocol CreateCameraProtocol(string host, string user, string pass, bool isGuest, bool isSsl, uint port, string macAddress, System.Threading.SynchronizationContext context, bool isSave = true)
    {
        lock (this._cameraListLockObject)
        {
            return CreateCameraProtocolCore(host, user, pass, isGuest, isSsl, port, macAddress, context, isSave);
        }
    }

    public CameraProtocol GetCameraProtocol(string macAddress)
    {
        if (string.IsNullOrEmpty(macAddress))
        {
            return null;
        }
        string convertedMacAddress = this.ConvertMacAddressToUppercaseNoSeparator(macAddress);
        return this._cameraList.GetValueOrDefault(convertedMacAddress);
    }

    public void RemoveCameraProtocol(string macAddress)
    {
        if (macAddress != null)
        {
            string convertedMacAddress = this.ConvertMacAddressToUppercaseNoSeparator(macAddress);
            this._cameraList.TryRemove(convertedMacAddress, out _);
        }
    }

    public void ClearCameraProtocols()
    {
        this._cameraList.Clear();
    }

    public List<string> GetCameraProtocolKeys()
    {
        return this._cameraList.Select(kv => kv.Key).ToList();
    }

    /// <summary>
    /// Removes any stored protocol and builds a new saved one under the same lock; the nested lock
    /// in CreateCameraProtocol re-enters because Monitor locks are reentrant on one thread. A
    /// replaced camera keeps its previous CurrentConnectionIpType, while a camera not seen before
    /// instead gets a PtzCamera alive monitor.
    /// </summary>
    public CameraProtocol RecreateCameraProtocol(string host, string user, string pass, bool isGuest, bool isSsl, uint port, string macAddress, System.Threading.SynchronizationContext context)
    {
        string convertedMacAddress = this.ConvertMacAddressToUppercaseNoSeparator(macAddress);
        CameraProtocol cameraPtotocol;
        lock (this._cameraListLockObject)
        {
            if (_cameraList.TryRemove(convertedMacAddress, out var beforeAccess))
            {
                cameraPtotocol = CreateCameraProtocol(host, user, pass, isGuest, isSsl, port, macAddress, context, true);
                cameraPtotocol.CurrentConnectionIpType = beforeAccess.CurrentConnectionIpType;
            }
            else
            {
                cameraPtotocol = CreateCameraProtocol(host, user, pass, isGuest, isSsl, port, macAddress, context, true);
                cameraPtotocol.CreateMonitorAlive(EquipmentCategoryType.PtzCamera);
            }
        }

        return cameraPtotocol;
    }

    private CameraProtocol CreateCameraProtocolCore(string host, string user, string pass, bool isGuest, bool isSsl, uint port, string macAddress, System.Threading.SynchronizationContext context, bool isSave)
    {
        string convertedMacAddress = this.ConvertMacAddressToUppercaseNoSeparator(macAddress);
        // With isSave set, an existing entry wins and the new host, credentials and port passed in
        // are ignored.
        if (isSave && this.ExistsCameraProtocol(convertedMacAddress))
        {
            return GetCameraProtocol(convertedMacAddress);
        }

        double secondsToAbandon = 12;

        var cp = new WebviewProtocol
        {
            Context = context,
            MacAddress = macAddress,
            UserName = user,
            PassWord = pass,
            IsGuest = isGuest,
            Host = host,
            IsSsl = isSsl,
            PortNo = port,
        };

        HttpCommunication httpCommunication;
        // The key includes the password, so changed credentials get a new channel instead of the
        // old one.
        var uniqueString = this.GenerateUniqueString(host, user, pass, isGuest, isSsl, port, convertedMacAddress);

        if (!this._httpCommunicationDict.TryGetValue(uniqueString, out var sharedCommunication))
        {
            // HttpClientとCookieContainerを作成して保存
            httpCommunication = this._httpCommunicationDict[uniqueString] = isGuest ? new HttpCommunication(convertedMacAddress, ConnectionIpType.V4, isLong: false) : new HttpCommunication(convertedMacAddress, user, pass, ConnectionIpType.V4, isLong: false);
            // The channel is always created for IPv4 with isSave false. The timeout is set only
            // when the channel is first created, so a shared channel keeps its existing settings.
            httpCommunication.Client.Timeout = TimeSpan.FromSeconds(secondsToAbandon);
        }
        else
        {
            httpCommunication = sharedCommunication;
        }

        // Only HttpV4 is assigned here, so the V6, auto-IP and Long channels stay unset until
        // other code fills them.
        cp.HttpV4 = httpCommunication;
        // With isSave false the protocol is returned but not registered, yet its channel still
        // stays in the shared dictionary.
        if (isSave)
        {
            this._cameraList.TryAdd(convertedMacAddress, cp);
        }

        return cp;
    }

    private string GenerateUniqueString(string host, string user, string pass, bool isGuest, bool isSsl, uint port, string macAddress)
    {
        return $"{host}-{user}-{pass}-{isGuest}-{isSsl}-{port}-{macAddress}";
    }

    /// <summary>
    /// Removes colons and uppercases, so "0a:1b" becomes "0A1B"; other separators such as hyphens
    /// are kept, and null input throws.
    /// </summary>
    private string ConvertMacAddressToUppercaseNoSeparator(string macAddress)
    {
        return macAddress.Replace(":", string.Empty).ToUpper();
    }
}
