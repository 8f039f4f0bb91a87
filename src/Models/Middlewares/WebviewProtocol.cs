/*
 * Implements the camera protocol over the "-wvhttp-01-" path, with "admin" used for configuration
 * reads and "cgi-bin" for pixel conversion. An "open" request creates a session whose id is either
 * kept in _session or handed back to the caller. Every control query built here carries that
 * stored id as "s", so OpenSession or OpenVideoLessSession(true) must run before the Create*Query
 * methods, and CloseSession clears the id. GetInformation keeps a streamed "info" response open
 * and passes each parsed batch to a callback. Click centering posts a JSON pixel request to
 * convert.cgi and turns the reply into a pan/tilt control query. The liveness checks use the
 * IMonitorAlive that BuildCapability or CreateMonitorAlive resolves, so one of those must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Prism.Ioc;
using RoleSettingApp.Actions;
using NLog;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models.Middlewares;

public class WebviewProtocol : CameraProtocol
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Session id shared by all control queries; null means no session is held, and it is set only
    /// by OpenSession or OpenVideoLessSession with saving enabled.
    /// </summary>
    private string _session;
    /// <summary>
    /// True only while the stored session was opened with "v=null"; cleared both by CloseSession
    /// and by OpenSession.
    /// </summary>
    private bool _isVideolessSession;

    public WebviewProtocol()
    {
    }

    public WebviewProtocol(IContainerProvider container) : base(container)
    {

    }

    public override SynchronizationContext Context { get; set; }
    public override IMonitorAlive MonitorAlive { get; set; }

    public override bool ContainStandbyHeader(HttpCommunication.FetchResult result)
    {
        // True when every livescope-status value contains "509"; because All is true on an empty
        // sequence, a response without that header also returns true.
        return result.GetHeaders("livescope-status").All(s => s.Contains("509"));
    }

    public override bool ContainSwitchStandbyHeader(HttpCommunication.FetchResult result)
    {
        // Same rule as the standby check but for "510", so a response with no livescope-status
        // header also returns true here.
        return result.GetHeaders("livescope-status").All(s => s.Contains("510"));
    }

    public override bool ContainErrorHeader(HttpCommunication.FetchResult result)
    {
        // Any livescope-status value other than exactly "0" counts as an error; with no such
        // header All is true, so this returns false.
        return !result.GetHeaders("livescope-status").All(s => s == "0");
    }

    public override async Task<HttpCommunication.FetchResult> CloseSession()
    {
        if (_session == null)
        {
            return null;
        }

        // The id is copied and the fields are cleared before the await, so the instance reports no
        // session even if the close request fails; a second call returns null without sending
        // anything.
        var session = _session;
        _session = null;
        _isVideolessSession = false;

        return await SendCloseCgi(session);
    }

    public override async Task<HttpCommunication.FetchResult> ExecuteCommand(CameraProtocol.Query query)
    {
        return await Http.Fetch(ToUrlString(query, "-wvhttp-01-"));
    }

    public override string GetSessionId()
    {
        return _session;
    }

    public override bool IsVideoLessSession()
    {
        return _isVideolessSession;
    }
    /// <summary>
    /// Fetches frames on the stored session until the token is cancelled, each decoded and handed
    /// to the callback; a failed fetch ends the loop with a failure, flagged as standby when the
    /// camera says it is in or switching to standby.
    /// </summary>
    public override async Task FetchVideoStream(Action<bool, BitmapImage, bool> callback, bool isFpsLimited, CancellationToken token)
    {
        var interval = isFpsLimited ? 200 : 33;
        try
        {
            while (!token.IsCancellationRequested)
            {
                using var fr = await Http.Fetch(ToUrlString(new Query
                {
                    Command = "image.cgi",
                    Parameters = new Dictionary<string, string> { { "s", _session } }
                }, "-wvhttp-01-"), token);
                if (token.IsCancellationRequested)
                {
                    return;
                }
                if (!fr.IsSuccess || ContainErrorHeader(fr))
                {
                    callback(false, null, ContainStandbyHeader(fr) || ContainSwitchStandbyHeader(fr));
                    return;
                }

                using var stream = new MemoryStream();
                await (await fr.GetStream()).CopyToAsync(stream, token);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                callback(true, image, false);
                await Task.Delay(interval, token);
            }
        }
        catch (Exception e) when (e is OperationCanceledException || token.IsCancellationRequested)
        {
            LogManager.GetCurrentClassLogger().Info(e);
        }
        catch (Exception e)
        {
            LogManager.GetCurrentClassLogger().Info(e);
            callback(false, null, false);
        }
    }


    public override async Task GetInformation(Action<bool, Dictionary<string, string>> callback, CancellationToken token)
    {
        // Header name that, once seen, switches ReadLineAsync into length-limited reading for the
        // following block.
        var contentLengthHeader = "content-Length";
        var param = new[] { "c.1.pan", "c.1.tilt", "c.1.zoom", "f.standby", "f.tally", "f.tally.mode" };
        // Streaming info request polled every 100 with a timeout of 10 for pan, tilt, zoom,
        // standby and tally items on the stored session.
        var url = ToUrlString(
            new Query
            {
                Command = "info",
                Parameters = new Dictionary<string, string>
                {
                    { "s", _session },
                    { "interval", "100" },
                    { "timeout", "10" },
                    { "item", string.Join(",", param) },
                    { "type", "stream" }
                }
            },
            "-wvhttp-01-");

        // A null URL is reported as an empty target host, and the callback gets false without any
        // request.
        if (url == null)
        {
            LogManager.GetCurrentClassLogger().Info("target host is empty");
            callback(false, null);
            return;
        }

        // ResponseHeadersRead lets the fetch return as soon as headers arrive, so the body can be
        // read as an endless stream; the response is disposed when the method exits.
        using var fr = await Http.Fetch(url, HttpCompletionOption.ResponseHeadersRead, token);
        if (!fr.IsSuccess || ContainErrorHeader(fr))
        {
            callback(false, null);
            return;
        }

        try
        {
            // The loop runs until the token is cancelled. End of stream (thrown by ReadLineAsync),
            // cancellation and any parse error all reach the catch below, which reports false
            // once.
            await Task.Run(async () =>
            {
                using var stream = await fr.GetStream();
                var contentLength = -1;
                var dict = new Dictionary<string, string>();
                while (!token.IsCancellationRequested)
                {
                    var line = await ReadLineAsync(stream, token, contentLength);
                    // Empty lines from ReadLineAsync (blank lines and one-byte lines) are skipped
                    // entirely.
                    if (line != string.Empty)
                    {
                        // While a length is pending, each line's characters plus 2 for the
                        // stripped CR/LF are subtracted. For example, 20 minus a 10-character line
                        // leaves 8; when the count falls below 1 it resets to -1, meaning the
                        // block is complete.
                        if (contentLength > -1)
                        {
                            contentLength -= line.Length;
                            contentLength -= 2;
                            if (contentLength < 1)
                            {
                                contentLength = -1;
                            }
                        }

                        // WvHttp.LineToPair splits the line; lines with an empty value are neither
                        // stored nor treated as data.
                        var keyValue = WvHttp.LineToPair(line);
                        if (keyValue.Key.StartsWith(contentLengthHeader, StringComparison.OrdinalIgnoreCase))
                        {
                            contentLength = int.Parse(WvHttp.SplitStringFirstSeparator(keyValue.Key, ":").Value);
                        }
                        else if (keyValue.Value != string.Empty)
                        {
                            dict.Add(keyValue.Key, keyValue.Value);
                        }

                        // A batch is delivered whenever no length is pending and at least one pair
                        // was collected. A key repeated inside one batch makes Add throw and ends
                        // the stream with false.
                        if (contentLength == -1 && dict.Count > 0)
                        {
                            // The callback receives its own copy, and a new dict starts the next
                            // batch.
                            var result = dict.ToDictionary(pair => pair.Key, pair => pair.Value);
                            callback(true, result);
                            dict = new Dictionary<string, string>();
                        }
                    }
                }
            }, token);
        }
        catch (Exception e)
        {
            LogManager.GetCurrentClassLogger().Info(e);
            callback(false, null);
        }
    }

    /// <summary>
    /// On HTTP failure or any non-"0" Livescope-Status the result carries only FetchResult.
    /// Otherwise the body's lines become key/value pairs split on ":=" or "==".
    /// </summary>
    public override async Task<OpenResult> OpenVideoLessSession(bool doseSaveSession = true, CancellationTokenSource token = null)
    {
        var result = new OpenResult();
        var fr = await SendOpenCgi(token);
        if (!fr.IsSuccess)
        {
            result.FetchResult = fr;
            return result;
        }

        var headers = fr.GetHeaders("Livescope-Status");
        if (!headers.All(s => s == "0"))
        {
            result.FetchResult = fr;
            return result;
        }

        var kv = CameraProtocol.SplitLine(await fr.GetString()).Select(l =>
        {
            var pair = l.Split(new[] { ":=", "==" }, StringSplitOptions.None);
            // A line with neither separator makes pair[1] throw, and a repeated key makes
            // ToDictionary throw.
            return new KeyValuePair<string, string>(pair[0], pair[1]);
        }).ToDictionary(kv => kv.Key, kv => kv.Value);

        // Saving stores the id on the instance for control queries. Otherwise _session is left
        // untouched and the id goes back in SessionID for a temporary session; a missing "s" gives
        // null in either case.
        if (doseSaveSession)
        {
            kv.TryGetValue("s", out _session);
            _isVideolessSession = true;
        }
        else
        {
            kv.TryGetValue("s", out var sessionId);
            result.SessionID = sessionId;
        }

        // Control is reported as enabled only when "s.authority.control" is exactly "enabled".
        result.IsEnabled = kv.TryGetValue("s.authority.control", out var enable) && enable == "enabled";
        result.FetchResult = fr;
        return result;
    }

    public override async Task<OpenResult> OpenSession()
    {
        var result = new OpenResult();
        // Unlike the video-less open, no "v=null" is sent, and the id is always stored.
        var fr = await SendOpenCgi(null, false);
        if (!fr.IsSuccess)
        {
            result.FetchResult = fr;
            return result;
        }

        var headers = fr.GetHeaders("Livescope-Status");
        if (!headers.All(s => s == "0"))
        {
            result.FetchResult = fr;
            return result;
        }

        var kv = CameraProtocol.SplitLine(await fr.GetString()).Select(l =>
        {
            var pair = l.Split(new[] { ":=", "==" }, StringSplitOptions.None);
            return new KeyValuePair<string, string>(pair[0], pair[1]);
        }).ToDictionary(kv => kv.Key, kv => kv.Value);

        // The indexer throws KeyNotFoundException when the reply has no "s" line.
        _session = kv["s"];
        _isVideolessSession = false;
        result.IsEnabled = kv.TryGetValue("s.authority.control", out var enable) && enable == "enabled";
        result.FetchResult = fr;
        return result;
    }

    /// <summary>
    /// Reads information items, opening a temporary unsaved video-less session first and closing it
    /// afterwards when asked; the open response is disposed by the using block.
    /// </summary>
    public override async Task<WebviewInformationResult> GetInformationParamsWithSession(List<string> informationParams,
        CancellationTokenSource token = null, bool needOpenSession = true, bool needCloseSession = true)
    {
        OpenResult openResult = new OpenResult();
        if (needOpenSession)
        {
            openResult = await OpenVideoLessSession(false, token);
            using (var openFetchResult = openResult.FetchResult)
            {
                if (!openFetchResult.IsSuccess)
                {
                    return new WebviewInformationResult(false, null, openFetchResult.StatusCode,
                        SslPolicyErrors.None, openFetchResult.IsTimeout, openResult.IsEnabled);
                }


                // Without control authority the temporary session is closed at once, and the
                // failure result reuses the open request's status and timeout flag.
                if (!openResult.IsEnabled)
                {
                    using (var fr = await SendCloseCgi(openResult.SessionID))
                    {
                        return new WebviewInformationResult(false, null, openFetchResult.StatusCode,
                            SslPolicyErrors.None, openFetchResult.IsTimeout, openResult.IsEnabled);
                    }
                }
            }
        }

        // When no session is opened here, the stored _session is used instead.
        var result = await GetInformationParamsCore(informationParams, needOpenSession ? openResult.SessionID : _session, token);

        if (needCloseSession)
        {
            // The close response is disposed, and the read result is returned whatever the close
            // outcome.
            using (var closeFetchResult = await SendCloseCgi(openResult.SessionID))
            {
                return result;
            }
        }

        return result;
    }

    /// <summary>
    /// Without a session the "s" parameter is left out. A successful reply is split into lines and
    /// parsed by WvHttp.LineToPair, where a repeated key throws.
    /// </summary>
    public override async Task<WebviewInformationResult> GetInformationParamsCore(List<string> informationParams, string session = null, CancellationTokenSource token = null)
    {
        var queryParam = new Dictionary<string, string>
        {
            { "item", string.Join(",", informationParams) },
            { "interval", "100" },
            { "timeout", "10" }
        };
        if (!string.IsNullOrEmpty(session))
        {
            queryParam.Add("s", session);
        }

        var url = ToUrlString(
            new Query
            {
                Command = "info",
                Parameters = queryParam
            },
            "-wvhttp-01-");

        var fr = token != null
            ? await Http.Fetch(url, token.Token)
            : await Http.Fetch(url);
        using (fr)
        {
            // An HTTP failure or any non-"0" livescope-status yields a failed result with no
            // dictionary.
            if (!fr.IsSuccess || ContainErrorHeader(fr))
            {
                return new WebviewInformationResult(false, null, fr.StatusCode, fr.SslPolicyErrors, false, true);
            }

            var str = await fr.GetString();
            var dict = SplitLine(str)
                .Select(WvHttp.LineToPair)
                .ToDictionary(p => p.Key, p => p.Value);

            return new WebviewInformationResult(true, dict, fr.StatusCode, fr.SslPolicyErrors, false, true);
        }
    }

    /// <summary>
    /// Reads settings through the "admin" path with a "-set-" command whose "el" parameter holds
    /// the comma-joined setting names.
    /// </summary>
    public override async Task<VbadminResult> GetConfigurationParams(List<string> configurationParams, CancellationTokenSource token = null)
    {
        var query = new Query
        {
            Command = "-set-",
            Parameters = new Dictionary<string, string>
            {
                { "lg", "ja" },
                { "em", "2" },
                { "el", string.Join(",", configurationParams) },
            },
        };
        var url = ToUrlString(query, "admin");
        if (url == null)
        {
            // A null URL returns NotFound straight away, without a request, and with the timeout
            // flag set.
            return new VbadminResult(false, null, HttpStatusCode.NotFound, MacAddress, true);
        }

        var fr = token != null
            ? await Http.Fetch(url, token.Token)
            : await Http.Fetch(url);
        using (fr)
        {
            // The body is read and parsed by VbAdmin even when the fetch failed; IsSuccess in the
            // result tells the caller which case applies.
            var result = await fr.GetString();
            return new VbadminResult(fr.IsSuccess, VbAdmin.ParseGetConfigurationParam(result), fr.StatusCode, MacAddress, fr.IsTimeout);
        }
    }

    /// <summary>
    /// Sets MonitorAlive from the container registration named "MonitorAliveInformation"; IsAlive()
    /// and IsAliveSession depend on it.
    /// </summary>
    public override void CreateMonitorAlive(EquipmentCategoryType categoryType)
    {
        var containerProvider = GetContainer();
        if (categoryType == EquipmentCategoryType.VideoCamera)
        {
            MonitorAlive = containerProvider.Resolve<IMonitorAlive>("MonitorAliveInformation");
        }
        else
        {
            MonitorAlive = containerProvider.Resolve<IMonitorAlive>("MonitorAliveInformation");
        }
    }

    public override async Task<bool> TrySettingWebApp(string host, ConnectionIpType ipType)
    {
        var isIpv6 = ipType == ConnectionIpType.V6;
        // Picks the client matching the IP type, with HttpAuto for any other value.
        var http = ipType switch
        {
            ConnectionIpType.V4 => HttpV4,
            ConnectionIpType.V6 => HttpV6,
            _ => HttpAuto
        };
        if (string.IsNullOrEmpty(host))
        {
            return false;
        }

        using var fr = await http.Fetch(ToSettingWebAppUrlString(host, isIpv6));
        // Every status except 404, 502, 400 and 403 counts as reachable, so other errors still
        // return true.
        return ((fr.StatusCode != HttpStatusCode.NotFound)
                && (fr.StatusCode != HttpStatusCode.BadGateway)
                && (fr.StatusCode != HttpStatusCode.BadRequest)
                && (fr.StatusCode != HttpStatusCode.Forbidden));
    }

    /// <summary>
    /// Retries once a second until a saved video-less session opens with control enabled; on
    /// success that session stays in _session.
    /// </summary>
    public override async Task<bool> IsAlive(CancellationToken token)
    {
        try
        {
            while (true)
            {
                var openResult = await OpenVideoLessSession(true, null);
                using (var fr = openResult.FetchResult)
                {
                    if (fr.IsSuccess && openResult.IsEnabled)
                    {
                        return true;
                    }

                    // Without control authority the session that was just stored is closed before
                    // retrying.
                    if (!openResult.IsEnabled)
                    {
                        using var closeFr = await CloseSession();
                    }

                    // Cancelling the token here throws TaskCanceledException, which is the only
                    // way out of the loop other than success; it is logged and turns into false.
                    await Task.Delay(1000, token);
                }
            }
        }
        catch(TaskCanceledException e)
        {
            LogManager.GetCurrentClassLogger().Info(e);
        }

        return false;
    }

    public override async Task<MonitorResult> IsAlive()
    {
        // Builds the probe from MonitorAlive, so BuildCapability or CreateMonitorAlive must have
        // run first.
        var url = ToUrlString(MonitorAlive.CreateMonitorAliveQuery(null), MonitorAlive.GetPath());
        using var fr = await Http.Fetch(url);
        return new MonitorResult
        {
            IsSuccess = fr.IsSuccess || fr.StatusCode == HttpStatusCode.Unauthorized,
            IsSocketErrorConnectionReset = fr.IsSocketErrorConnectionReset,
            SslPolicyErrors = fr.SslPolicyErrors
        };
    }

    public override async Task<bool> IsAliveSession(string sessionId)
    {
        var url = ToUrlString(MonitorAlive.CreateMonitorSessionAliveQuery(sessionId), MonitorAlive.GetPath());

        using var fr            = await Http.Fetch(url);
        // The session is reported dead when every livescope-status value contains "501"; with no
        // such header All is true, so the result is false as well.
        var       isNotConflict = !fr.GetHeaders("livescope-status").All(s => s.Contains("501"));

        // Non-short-circuit &, so both flags are always evaluated.
        return (fr.IsSuccess || (fr.StatusCode == HttpStatusCode.Unauthorized)) & isNotConflict;
    }

    public override void BuildCapability()
    {
        var containerProvider = GetContainer();
        MonitorAlive = containerProvider.Resolve<IMonitorAlive>("MonitorAliveInformation");
    }

    public override async Task<IStandByResult> ExecutePowerOn()
    {
        // Power-on request on the stored session; ParseStandbyResponse fills devStatus through
        // ref, and that value goes into the result.
        using var fr = await Http.Fetch(ToUrlString(WvHttp.CreatePowerOnQuery(_session), "-wvhttp-01-"));
        var str = await fr.GetString();
        var devStatus = string.Empty;
        return new WebviewStandByResult(WvHttp.ParseStandbyResponse(fr, str, ref  devStatus), devStatus, MacAddress);
    }

    /// <summary>
    /// The caller names the parameter; for example, param "zoom" with 500 gives zoom=500 plus the
    /// session.
    /// </summary>
    public override Query CreateControlPTZQuery(int sliderValue, string param)
    {
        var parameters = new Dictionary<string, string>();
        parameters.Add(param, sliderValue.ToString());
        parameters.Add("s", _session);
        return new Query { Command = "control", Parameters = parameters };
    }

    public override Query CreateControlPTQuery(int panValue, int tiltValue, string panSpeed, string tiltSpeed)
    {
        var parameters = new Dictionary<string, string>();
        parameters.Add("pan", panValue.ToString());
        parameters.Add("tilt", tiltValue.ToString());
        // Each speed is optional, and giving one also switches that axis's position-speed mode to
        // manual.
        if (!string.IsNullOrEmpty(panSpeed))
        {
            parameters.Add("pan.speed.pos", panSpeed);
            parameters.Add("pan.speed.mode.pos", "manual");
        }
        if (!string.IsNullOrEmpty(tiltSpeed))
        {
            parameters.Add("tilt.speed.pos", tiltSpeed);
            parameters.Add("tilt.speed.mode.pos", "manual");
        }
        parameters.Add("s", _session);
        return new Query { Command = "control", Parameters = parameters };
    }

    /// <summary>
    /// Left and Right send a direction with speed in "auto2" mode. Stop sends only pan=stop and
    /// ignores speedParameter, and any other enum value adds only the session.
    /// </summary>
    public override Query CreateControlPanQuery(PanParameter panParameter, string speedParameter)
    {
        var parameters = new Dictionary<string, string>();
        switch (panParameter)
        {
            case PanParameter.Left:
                parameters.Add("pan", "left");
                parameters.Add("pan.speed.dir", speedParameter);
                parameters.Add("pan.speed.mode.dir", "auto2");
                break;
            case PanParameter.Right:
                parameters.Add("pan", "right");
                parameters.Add("pan.speed.dir", speedParameter);
                parameters.Add("pan.speed.mode.dir", "auto2");
                break;
            case PanParameter.Stop:
                parameters.Add("pan", "stop");
                break;
        }
        parameters.Add("s", _session);
        return new Query { Command = "control", Parameters = parameters };
    }

    /// <summary>
    /// Same pattern as pan: Up and Down carry a speed, and Stop or any other value sends no speed.
    /// </summary>
    public override Query CreateControlTiltQuery(TiltParameter tiltParameter, string speedParameter)
    {
        var parameters = new Dictionary<string, string>();
        switch (tiltParameter)
        {
            case TiltParameter.Up:
                parameters.Add("tilt", "up");
                parameters.Add("tilt.speed.dir", speedParameter);
                parameters.Add("tilt.speed.mode.dir", "auto2");
                break;
            case TiltParameter.Down:
                parameters.Add("tilt", "down");
                parameters.Add("tilt.speed.dir", speedParameter);
                parameters.Add("tilt.speed.mode.dir", "auto2");
                break;
            case TiltParameter.Stop:
                parameters.Add("tilt", "stop");
                break;
        }
        parameters.Add("s", _session);
        return new Query { Command = "control", Parameters = parameters };
    }

    /// <summary>
    /// Tele and Wide use the "zoom.speed" key, not a ".dir" form as pan and tilt do.
    /// </summary>
    public override Query CreateControlZoomQuery(ZoomParameter zoomParameter, string speedParameter)
    {
        var parameters = new Dictionary<string, string>();
        switch (zoomParameter)
        {
            case ZoomParameter.Tele:
                parameters.Add("zoom", "tele");
                parameters.Add("zoom.speed", speedParameter);
                parameters.Add("zoom.speed.mode.dir", "auto2");
                break;
            case ZoomParameter.Wide:
                parameters.Add("zoom", "wide");
                parameters.Add("zoom.speed", speedParameter);
                parameters.Add("zoom.speed.mode.dir", "auto2");
                break;
            case ZoomParameter.Stop:
                parameters.Add("zoom", "stop");
                break;
        }
        parameters.Add("s", _session);
        return new Query { Command = "control", Parameters = parameters };
    }

    /// <summary>
    /// Parameterless query; GetConvertResult sends it under the "cgi-bin" path.
    /// </summary>
    public override Query CreateConvertQuery()
    {
        return new Query { Command = "convert.cgi", Parameters = null };
    }

    /// <summary>
    /// Converts one clicked point, keyed "point1", into absolute pan/tilt using the given base
    /// position, then builds a control query on the stored session.
    /// </summary>
    public override async Task<Query> CreateClickCenteringQuery(Point position, Size imageSize, Size imageAreaSize, string panBase, string tiltBase, string zoomBase)
    {
        var pixelKeys = new[] { "point1" };
        var ptZBase = new PtzPositionBase(panBase, tiltBase, zoomBase);
        var ptzBaseDictionary = new Dictionary<string, PtzPositionBase> { { pixelKeys[0], ptZBase } };
        var result = await GetConvertResult(CreateConvertQuery(), CreateConvertContent(position, imageSize, imageAreaSize, ptzBaseDictionary));

        if (result.IsSuccess && !string.IsNullOrEmpty(result.PixelList[pixelKeys[0]].PanDistnation) && !string.IsNullOrEmpty(result.PixelList[pixelKeys[0]].TiltDistnation))
        {
            return new Query
            {
                Command = "control",
                Parameters = new Dictionary<string, string>
                {
                    { "pan", result.PixelList[pixelKeys[0]].PanDistnation },
                    { "tilt", result.PixelList[pixelKeys[0]].TiltDistnation },
                    { "s", _session }
                }
            };
        }
        // Thrown when the conversion fails or either destination is empty.
        throw new Exception("convert.cgi is failed.");
    }

    public HttpContent CreateConvertContent(Point position, Size imageSize, Size imageAreaSize, Dictionary<string, PtzPositionBase> ptzBaseDictionary)
    {
        // Scales the click from display area to image pixels; for example, X 320 in a 640-wide
        // area over a 1920-wide image gives floor(320*1920/640) = 960.
        var sourceX = Math.Floor(position.X * imageSize.Width / imageAreaSize.Width).ToString();
        var sourceY = Math.Floor(position.Y * imageSize.Height / imageAreaSize.Height).ToString();

        using var ms = new MemoryStream();
        // UseSimpleDictionaryFormat writes the Pixels dictionary as a JSON object keyed by pixel
        // name instead of an array of key/value entries.
        var settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
        var serializer = new DataContractJsonSerializer(typeof(ConvertPixelToPTZRequest), settings);
        serializer.WriteObject(ms, new ConvertPixelToPTZRequest
        {
            Target = "overview",
            Size = imageSize.Width.ToString() + "x" + imageSize.Height.ToString(),
            Pixels = ConvertPtzPositionBaseToPixelInput(sourceX, sourceY, ptzBaseDictionary),
        });
        // The serialized bytes are decoded and sent as UTF-8 "application/json" content.
        return new StringContent(Encoding.UTF8.GetString(ms.ToArray()), Encoding.UTF8, "application/json");
    }

    /// <summary>
    /// Sends the JSON body and expects a reply that deserializes to a dictionary keyed by pixel
    /// name. Anything else leaves IsSuccess false, and malformed JSON makes ReadObject throw.
    /// </summary>
    public override async Task<IConvertResult> GetConvertResult(Query query, HttpContent content)
    {
        var fr = await Http.Fetch(ToUrlString(query, "cgi-bin"), content);
        using (fr)
        {
            var convertResult = new WebviewConvertResult(false);
            if (!fr.IsSuccess)
            {
                return convertResult;
            }
            var encoding = Encoding.UTF8;
            var str = await fr.GetString();
            var ms = new MemoryStream(encoding.GetBytes(str), false);
            var settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
            var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, PixelOutput>), settings);
            if (serializer.ReadObject(ms) is not Dictionary<string, PixelOutput> pixelOutputs)
            {
                return convertResult;
            }

            convertResult.IsSuccess = true;
            foreach (var pair in pixelOutputs)
            {
                // Each pixel's destination pair is copied into PixelList under the same key that
                // was sent.
                convertResult.PixelList.Add(pair.Key, new DestinationPixel(pair.Value.PanDestination, pair.Value.TiltDistination));
            }

            return convertResult;
        }
    }

    /// <summary>
    /// Reads one byte at a time up to LF, dropping CR. With a content length it also stops after
    /// that many kept bytes without needing an LF.
    /// </summary>
    private static async Task<string> ReadLineAsync(System.IO.Stream stream, CancellationToken token, int contentLength = -1)
    {
        if (stream != null)
        {
            var readLineArray = new System.Collections.ArrayList();
            var readData = new byte[1];
            var utf8Enc = Encoding.GetEncoding("utf-8");
            int c;
            while ((c = await stream.ReadAsync(readData.AsMemory(0, 1), token)) != 0 && (readData[0] != 10))
            {
                if (readData[0] != 13)
                {
                    readLineArray.Add(readData[0]);
                }

                if (contentLength > -1 && readLineArray.Count == contentLength)
                {
                    break;
                }
            }

            // A zero-byte read means the stream ended, and this throws so the streaming loop
            // stops.
            if (c == 0)
            {
                throw new Exception("end of stream.");
            }

            // Only lines longer than one byte are decoded; shorter lines, and a null stream, give
            // an empty string.
            if (readLineArray.Count > 1)
            {
                return utf8Enc.GetString((byte[])readLineArray.ToArray(typeof(byte)));
            }
        }

        return string.Empty;
    }

    private async Task<HttpCommunication.FetchResult> SendOpenCgi(CancellationTokenSource token = null, bool isVideoLessSession = true)
    {
        // Priority is "0" for guests and "40" otherwise; "v=null" requests a session without
        // video.
        var queryParam = new Dictionary<string, string> { { "s.priority", IsGuest ? "0" : "40" } };
        if (isVideoLessSession)
        {
            queryParam.Add("v", "null");
        }
        var url = ToUrlString(new Query { Command = "open", Parameters = queryParam }, "-wvhttp-01-");
        if (url == null)
        {
            // A null URL yields a FetchResult wrapping no response rather than null, so callers
            // can still read IsSuccess and headers.
            return new HttpCommunication.FetchResult(new HttpResponseMessageDelegater(null, System.Net.Sockets.SocketError.Success), SslPolicyErrors.None);
        }

        return token != null
            ? await Http.Fetch(url, token.Token)
            : await Http.Fetch(url);
    }

    private async Task<HttpCommunication.FetchResult> SendCloseCgi(string sessionId)
    {
        // Closes the given session id, not necessarily the stored one, so temporary sessions can
        // be closed too.
        return await Http.Fetch(ToUrlString(new Query
        {
            Command = "close",
            Parameters = new Dictionary<string, string>
            {
                { "s", sessionId }
            }
        }, "-wvhttp-01-"));
    }

    /// <summary>
    /// Each entry gets the same source pixel with its own base pan, tilt and zoom, keeping the
    /// request keys equal to the reply keys.
    /// </summary>
    private Dictionary<string, PixelInput> ConvertPtzPositionBaseToPixelInput(string xSrc, string ySrc, Dictionary<string, PtzPositionBase> ptzBaseDictionary)
    {
        var pixelInputDict = new Dictionary<string, PixelInput>();
        foreach (var pair in ptzBaseDictionary)
        {
            pixelInputDict.Add(pair.Key, new PixelInput
            {
                XSource = xSrc,
                YSource = ySrc,
                PanBase = pair.Value.PanBase,
                TiltBase = pair.Value.TiltBase,
                ZoomBase = pair.Value.ZoomBase
            });
        }
        return pixelInputDict;
    }
}
