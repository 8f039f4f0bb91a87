/*
 * Serves as the base for clients that talk to one camera over its web interface. It holds the
 * camera's host, port, credentials, SSL and guest flags, and the HTTP channels used to reach it.
 * It declares the session, power-on, video, information and PTZ operations that subclasses
 * implement. CurrentConnectionIpType routes Http and HttpLong to the IPv4, IPv6 or auto-IP
 * channel. Subclasses build Query objects, turn them into URLs with ToUrlString, and get services
 * through GetContainer when no container was injected.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using RoleSettingApp.Actions;
using RoleSettingApp.Models;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using static RoleSettingApp.Models.States.Standby;
using Application = System.Windows.Application;
namespace RoleSettingApp.Models.Middlewares;

public abstract class CameraProtocol
{
    public CameraProtocol()
    {
    }

    /// <summary>
    /// When this constructor is used, Container holds the injected provider; the parameterless
    /// constructor leaves it null, so GetContainer falls back to the application's container.
    /// </summary>
    public CameraProtocol(Prism.Ioc.IContainerProvider container)
    {
        this.Container = container;
    }

    public string UserName { get; set; }

    public string PassWord { get; set; }

    public string Host { get; set; }

    /// <summary>
    /// The getter routes by CurrentConnectionIpType: V6 gives HttpV6, AutoIp gives HttpAuto, and
    /// any other value gives HttpV4. The setter always writes HttpV4, so a value set while the type
    /// is V6 or AutoIp is not what the getter then returns.
    /// </summary>
    public HttpCommunication Http
    {
        get => this.CurrentConnectionIpType switch { ConnectionIpType.V6 => this.HttpV6, ConnectionIpType.AutoIp => this.HttpAuto, _ => this.HttpV4 };
        set => this.HttpV4 = value;
    }

    public HttpCommunication HttpV4 { get; set; }

    public HttpCommunication HttpV6 { get; set; }

    public HttpCommunication HttpAuto { get; set; }

    /// <summary>
    /// Routes the same way as Http but over the Long channels; the setter likewise writes only
    /// HttpV4Long.
    /// </summary>
    public HttpCommunication HttpLong
    {
        get => this.CurrentConnectionIpType switch { ConnectionIpType.V6 => this.HttpV6Long, ConnectionIpType.AutoIp => this.HttpAutoLong, _ => this.HttpV4Long };
        set => this.HttpV4Long = value;
    }

    public HttpCommunication HttpV4Long { get; set; }


    public HttpCommunication HttpV6Long { get; set; }

    public HttpCommunication HttpAutoLong { get; set; }

    public string MacAddress { get; set; }

    public bool IsIPv4 { get; set; }

    public bool IsSsl { get; set; }

    public bool IsGuest { get; set; }

    public uint PortNo { get; set; }

    /// <summary>
    /// Decides which channel Http and HttpLong return, so changing it redirects all later requests
    /// without touching the channel objects.
    /// </summary>
    public ConnectionIpType CurrentConnectionIpType { get; set; }

    public bool IsOutputResolutionArray { get; set; }

    public bool NeedsAdvanceState { get; set; }

    private Prism.Ioc.IContainerProvider Container { get; set; }

    public abstract System.Threading.SynchronizationContext Context { get; set; }

    protected Random R { get; } = new Random();

    public abstract IMonitorAlive MonitorAlive { get; set; }

    public abstract Task<OpenResult> OpenVideoLessSession(bool doesSaveSession = true, System.Threading.CancellationTokenSource token = null);

    public abstract Task<OpenResult> OpenSession();

    public abstract Task<HttpCommunication.FetchResult> CloseSession();

    public abstract Task<HttpCommunication.FetchResult> ExecuteCommand(Query query);

    /// <summary>
    /// 指定したコマンドでスタンバイ解除を行います
    /// </summary>
    /// <returns>スタンバイ解除結果を返します</returns>
    public abstract Task<IStandByResult> ExecutePowerOn();

    public abstract Task<bool> TrySettingWebApp(string host, ConnectionIpType ipType);

    public abstract Task FetchVideoStream(Action<bool, BitmapImage, bool> callback, bool isFpsLimited, System.Threading.CancellationToken token);

    public abstract string GetSessionId();

    public abstract bool IsVideoLessSession();

    public abstract Task GetInformation(Action<bool, Dictionary<string, string>> callback, System.Threading.CancellationToken token);

    public abstract Task<WebviewInformationResult> GetInformationParamsWithSession(List<string> informationParams, System.Threading.CancellationTokenSource token = null, bool needOpenSession = true, bool needCloseSession = true);

    public abstract Task<WebviewInformationResult> GetInformationParamsCore(List<string> informationParams, string session = null, System.Threading.CancellationTokenSource token = null);

    public abstract Task<VbadminResult> GetConfigurationParams(List<string> configurationParams, System.Threading.CancellationTokenSource token = null);

    public abstract bool ContainStandbyHeader(HttpCommunication.FetchResult result);

    public abstract bool ContainSwitchStandbyHeader(HttpCommunication.FetchResult result);

    public abstract bool ContainErrorHeader(HttpCommunication.FetchResult result);

    public abstract void CreateMonitorAlive(EquipmentCategoryType categoryType);

    public abstract Task<bool> IsAlive(System.Threading.CancellationToken token);

    public abstract Task<MonitorResult> IsAlive();

    public abstract Task<bool> IsAliveSession(string sessionId);

    public abstract void BuildCapability();

    public abstract Query CreateControlPTZQuery(int sliderValue, string param);

    public abstract Query CreateControlPTQuery(int panValue, int tiltValue, string panSpeed, string tiltSpeed);

    public abstract Query CreateControlPanQuery(PanParameter panParameters, string speedParameter);

    public abstract Query CreateControlTiltQuery(TiltParameter tiltParameters, string speedParameter);

    public abstract Query CreateControlZoomQuery(ZoomParameter zoomParameters, string speedParameter);

    public abstract Task<IConvertResult> GetConvertResult(Query query, HttpContent content);

    public abstract Query CreateConvertQuery();

    public abstract Task<Query> CreateClickCenteringQuery(System.Windows.Point position, System.Windows.Size imageSize, System.Windows.Size imageAreaSize, string panBase, string tiltBase, string zoomBase);

    protected static string GetScheme(bool isSSL) => $"{(isSSL ? "https" : "http")}://";

    /// <summary>
    /// Splits on CR, LF or CRLF and drops empty pieces, so "a\r\n\r\nb" gives ["a","b"]; null input
    /// returns null.
    /// </summary>
    protected static string[] SplitLine(string src) => src?.Split(["\r", "\n", "\r\n"], StringSplitOptions.RemoveEmptyEntries);

    protected virtual string ToUrlString(Query q, string path)
    {
        string hostString = this.Host;

        if (string.IsNullOrEmpty(hostString) || hostString == "[]")
        {
            return null;
        }

        return $"{GetScheme(this.IsSsl)}{hostString}:{this.PortNo}/{path}/{q}";
    }

    protected virtual string ToSettingWebAppUrlString(string host, bool isV6)
    {
        string hostString = isV6 ? $"[{host}]" : host;

        return $"{GetScheme(this.IsSsl)}{hostString}:{this.PortNo}";
    }

    /// <summary>
    /// Uses the injected container if there is one, otherwise the container of the running Prism
    /// DryIoc application.
    /// </summary>
    protected Prism.Ioc.IContainerProvider GetContainer() => this.Container ?? (Application.Current as Prism.DryIoc.PrismApplication).Container;

    public enum ProtocolType
    {
        WEBVIEW,
    }

    /// <summary>
    /// Holds a command name and optional parameters that ToString renders as the last segment of a
    /// request URL.
    /// </summary>
    public class Query
    {
        public string Command { get; set; }

        public IDictionary<string, string> Parameters { get; set; }

        public override string ToString()
        {
            // Joins pairs as key=value with & in dictionary enumeration order; keys and values are
            // inserted as given, without escaping.
            string p = this.Parameters == null ? string.Empty : string.Join("&", this.Parameters.Select(p => string.Join("=", p.Key, p.Value)).ToArray());
            // Null or empty Parameters give just the command; Command "get" with {a:1, b:2} gives
            // "get?a=1&b=2".
            return p == string.Empty ? this.Command : string.Join("?", this.Command, p);
        }
    }
}
