// Stand-in for one PTZ camera (its "-wvhttp-01-" HTTP API, its admin page and its pixel converter), which can't be
// had here: it keeps its credentials, sessions, pan/tilt/zoom, standby state, tally and pose device, and answers from
// them.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace EdgeBoxStandIn;

/// <summary>
/// What one camera holds, and its answers to the requests the program sends to the camera's port.
/// Standby values are the numbers of the program's Standby.Status: Idle=0, SwitchStandby=1, Standby=2,
/// SwitchIdle=3, Unconnected=4. Pan, tilt and zoom are in 1/100 degree; zoom is the horizontal view angle.
/// </summary>
public sealed class CameraState
{
    public const string DefaultModelName = "PTZ-STANDIN";
    public const int Idle = 0;
    public const int Standby = 2;

    private const string OpenPath = "/-wvhttp-01-/open";
    private const string ClosePath = "/-wvhttp-01-/close";
    private const string InfoPath = "/-wvhttp-01-/info";
    private const string ControlPath = "/-wvhttp-01-/control";
    private const string ImagePath = "/-wvhttp-01-/image.cgi";
    private const string AdminPath = "/admin/-set-";
    private const string ConvertPath = "/cgi-bin/convert.cgi";
    private const int ImageWidth = 640;
    private const int ImageHeight = 360;

    private static readonly byte[] BlankFrame = CreateBlankJpeg(ImageWidth, ImageHeight);

    private readonly object _lock = new();
    /// <summary>Open sessions: id, and whether it was opened without credentials.</summary>
    private readonly Dictionary<string, bool> _sessions = new();
    private readonly Axis _pan = new(0, -17000, 17000, 10000);
    private readonly Axis _tilt = new(0, -3000, 9000, 10000);
    private readonly Axis _zoom = new(6000, 200, 6000, 127);
    private int _standby;
    private bool _tallyOn;
    private string _tallyMode = "preview";
    private volatile bool _isAnswering = true;

    public CameraState(int port, string userName, string password, string macAddress, string? modelName = null, bool isStandby = false)
    {
        Port = port;
        UserName = userName;
        Password = password;
        MacAddress = macAddress;
        ModelName = string.IsNullOrEmpty(modelName) ? DefaultModelName : modelName;
        _standby = isStandby ? Standby : Idle;
    }

    public int Port { get; }

    /// <summary>The loopback address it listens on; each camera may have its own, as real cameras do.</summary>
    public string Address { get; init; } = "127.0.0.1";

    public string UserName { get; }

    public string Password { get; }

    public string MacAddress { get; }

    public string ModelName { get; }

    public int Pan { get { lock (_lock) { return _pan.Current; } } }

    public int Tilt { get { lock (_lock) { return _tilt.Current; } } }

    public int Zoom { get { lock (_lock) { return _zoom.Current; } } }

    /// <summary>The standby state as the number of Standby.Status.</summary>
    public int StandbyStatus { get { lock (_lock) { return _standby; } } }

    public bool TallyOn { get { lock (_lock) { return _tallyOn; } } }

    public string TallyMode { get { lock (_lock) { return _tallyMode; } } }

    /// <summary>False while the camera is made to stop answering (its port closed).</summary>
    public bool IsAnswering => _isAnswering;

    public IReadOnlyList<string> SessionIds { get { lock (_lock) { return _sessions.Keys.ToList(); } } }

    /// <summary>The pose device connected to the camera, if any, which the EdgeBox reports.</summary>
    public PoseDevice? PoseDevice { get; set; }

    public void SetStandby(int status)
    {
        lock (_lock) { _standby = status; }
    }

    public void SetTally(bool on, string mode)
    {
        lock (_lock)
        {
            _tallyOn = on;
            _tallyMode = mode;
        }
    }

    /// <summary>Set by the server: closes (false) or opens again (true) the camera's port.</summary>
    internal Action<bool>? AnsweringChanged { get; set; }

    /// <summary>
    /// Closes the camera's port (connections are refused, open info streams cut off), as a camera that lost power:
    /// its sessions are gone.
    /// </summary>
    public void StopAnswering()
    {
        lock (_lock)
        {
            if (!_isAnswering)
            {
                return;
            }
            _isAnswering = false;
            _sessions.Clear();
        }
        AnsweringChanged?.Invoke(false);
    }

    public void ResumeAnswering()
    {
        lock (_lock)
        {
            if (_isAnswering)
            {
                return;
            }
            _isAnswering = true;
        }
        AnsweringChanged?.Invoke(true);
    }

    /// <summary>
    /// Answers one request. Credentials are HTTP Basic; without any, only a guest open (s.priority=0), requests on a
    /// guest session and the root page are answered. An "s" naming no open session gets Livescope-Status 501.
    /// </summary>
    public async Task HandleAsync(HttpListenerContext context, CancellationToken token)
    {
        var request = context.Request;
        var response = context.Response;
        var path = request.Url!.AbsolutePath;
        var query = ParseQuery(request.Url.Query);
        query.TryGetValue("s", out var sessionId);
        if (path == "/")
        {
            await ReplyAsync(response, 200, null, "text/html", Encoding.UTF8.GetBytes("<html><body>camera</body></html>"));
            return;
        }

        bool? isGuestSession;
        lock (_lock)
        {
            isGuestSession = sessionId != null && _sessions.TryGetValue(sessionId, out var isGuest) ? isGuest : null;
        }

        var isStream = query.GetValueOrDefault("type") == "stream";
        var needsSession = path is ControlPath or ImagePath || (path == InfoPath && (sessionId != null || isStream));
        if (needsSession && isGuestSession is null)
        {
            await ReplyAsync(response, 200, "501", "text/plain", []);
            return;
        }

        var authorization = request.Headers["Authorization"];
        var isUser = authorization == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{UserName}:{Password}"));
        var isGuestRequest = authorization == null
            && ((path == OpenPath && query.GetValueOrDefault("s.priority") == "0") || isGuestSession == true);
        if (!isUser && !isGuestRequest)
        {
            response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
            await ReplyAsync(response, 401, null, "text/plain", []);
            return;
        }

        switch (path)
        {
            case OpenPath:
                var newSessionId = Guid.NewGuid().ToString("N")[..16];
                lock (_lock) { _sessions[newSessionId] = !isUser; }
                await ReplyLinesAsync(response, $"s:={newSessionId}\r\ns.authority.control:=enabled\r\n");
                break;
            case ClosePath:
                lock (_lock) { _sessions.Remove(sessionId ?? string.Empty); }
                await ReplyLinesAsync(response, string.Empty);
                break;
            case InfoPath:
                var items = query.TryGetValue("item", out var itemList) ? itemList.Split(',') : null;
                if (isStream)
                {
                    var interval = int.TryParse(query.GetValueOrDefault("interval"), out var ms) && ms > 0 ? ms : 100;
                    await StreamAsync(response, sessionId!, items, interval, token);
                }
                else
                {
                    await ReplyLinesAsync(response, InfoText(InfoValues(items)));
                }
                break;
            case ControlPath:
                await ControlAsync(response, query);
                break;
            case ImagePath:
                var standby = StandbyStatus;
                if (standby == Idle)
                {
                    await ReplyAsync(response, 200, "0", "image/jpeg", BlankFrame);
                }
                else
                {
                    await ReplyAsync(response, 503, StandbyCode(standby), "text/plain", []);
                }
                break;
            case AdminPath:
                var hardwareId = MacAddress.Replace(":", string.Empty).ToUpperInvariant();
                var settings = query.GetValueOrDefault("el", string.Empty).Split(',').Where(name => name == "hwid");
                await ReplyAsync(response, 200, null, "text/plain",
                    Encoding.UTF8.GetBytes(string.Concat(settings.Select(name => $"{name}:={hardwareId}\r\n"))));
                break;
            case ConvertPath:
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    var answer = ConvertPixels(JsonNode.Parse(await reader.ReadToEndAsync()) as JsonObject);
                    await ReplyAsync(response, answer is null ? 400 : 200, null, "application/json",
                        Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? string.Empty));
                }
                break;
            default:
                await ReplyAsync(response, 404, null, "text/plain", []);
                break;
        }
    }

    /// <summary>
    /// Sends the values the items name, then every interval those of them that changed, without Content-Length framing
    /// (each line stands alone), until the session is closed, the camera stops answering, the server stops or the
    /// client goes away.
    /// </summary>
    private async Task StreamAsync(HttpListenerResponse response, string sessionId, string[]? items, int interval, CancellationToken token)
    {
        response.StatusCode = 200;
        response.ContentType = "text/plain";
        response.AddHeader("Livescope-Status", "0");
        response.SendChunked = true;
        var sent = new Dictionary<string, string>();
        try
        {
            while (!token.IsCancellationRequested && _isAnswering && SessionIds.Contains(sessionId))
            {
                var changed = InfoValues(items).Where(pair => sent.GetValueOrDefault(pair.Name) != pair.Value).ToList();
                if (changed.Count > 0)
                {
                    changed.ForEach(pair => sent[pair.Name] = pair.Value);
                    await response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(InfoText(changed)), token);
                    await response.OutputStream.FlushAsync(token);
                }
                await Task.Delay(interval, token);
            }
        }
        catch (Exception exception) when (exception is OperationCanceledException or IOException or HttpListenerException)
        {
        }

        if (_isAnswering)
        {
            response.Close();
        }
        else
        {
            response.Abort();
        }
    }

    /// <summary>
    /// f.standby=0 powers on (answered with the new f.standby); outside Idle anything else is refused with the
    /// standby status. pan/tilt/zoom take an absolute value (set at once), a direction (left/right, down/up,
    /// tele/wide: moves at the given speed, 1/100 degree a second) or stop; f.tally and f.tally.mode set the tally.
    /// </summary>
    private async Task ControlAsync(HttpListenerResponse response, Dictionary<string, string> query)
    {
        string? refusal = null;
        var lines = string.Empty;
        lock (_lock)
        {
            if (query.TryGetValue("f.standby", out var standby))
            {
                if (standby == "0")
                {
                    _standby = Idle;
                }
                lines = $"f.standby:={_standby}\r\n";
            }
            else if (_standby != Idle)
            {
                refusal = StandbyCode(_standby);
            }
            else
            {
                Control(_pan, query.GetValueOrDefault("pan"), "left", "right", query.GetValueOrDefault("pan.speed.dir"));
                Control(_tilt, query.GetValueOrDefault("tilt"), "down", "up", query.GetValueOrDefault("tilt.speed.dir"));
                Control(_zoom, query.GetValueOrDefault("zoom"), "tele", "wide", query.GetValueOrDefault("zoom.speed"));
                _tallyOn = query.TryGetValue("f.tally", out var tally) ? tally == "on" : _tallyOn;
                _tallyMode = query.GetValueOrDefault("f.tally.mode", _tallyMode);
            }
        }

        if (refusal is null)
        {
            await ReplyLinesAsync(response, lines);
        }
        else
        {
            await ReplyAsync(response, 503, refusal, "text/plain", []);
        }
    }

    private static void Control(Axis axis, string? command, string down, string up, string? speed)
    {
        var speedValue = double.TryParse(speed, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : axis.SpeedMax;
        if (double.TryParse(command, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
            axis.Set(value);
        }
        else if (command == down || command == up)
        {
            axis.Move(command == up ? 1 : -1, speedValue);
        }
        else if (command == "stop")
        {
            axis.Stop();
        }
    }

    /// <summary>
    /// For each pixel: pan_dst = pan_base + (x/W - 0.5) * zoom_base, tilt_dst = tilt_base - (y/H - 0.5) * zoom_base * H/W,
    /// clamped to the limits, all as strings; a base that is missing is the stored value.
    /// </summary>
    private JsonObject? ConvertPixels(JsonObject? request)
    {
        var size = request?["size"] is JsonValue sizeValue && sizeValue.TryGetValue<string>(out var sizeText) ? sizeText.Split('x') : null;
        if (request?["pixels"] is not JsonObject pixels || size?.Length != 2
            || !double.TryParse(size[0], CultureInfo.InvariantCulture, out var width)
            || !double.TryParse(size[1], CultureInfo.InvariantCulture, out var height) || width <= 0 || height <= 0)
        {
            return null;
        }

        var answer = new JsonObject();
        lock (_lock)
        {
            foreach (var (key, node) in pixels)
            {
                var pixel = (JsonObject)node!.DeepClone();
                var x = Number(pixel, "x_src", double.NaN);
                var y = Number(pixel, "y_src", double.NaN);
                var pan = Number(pixel, "pan_base", _pan.Current);
                var tilt = Number(pixel, "tilt_base", _tilt.Current);
                var zoom = Number(pixel, "zoom_base", _zoom.Current);
                var isValid = !double.IsNaN(x) && !double.IsNaN(y);
                pixel["pan_dst"] = isValid ? Math.Round(_pan.Clamp(pan + (x / width - 0.5) * zoom)).ToString(CultureInfo.InvariantCulture) : string.Empty;
                pixel["tilt_dst"] = isValid ? Math.Round(_tilt.Clamp(tilt - (y / height - 0.5) * zoom * height / width)).ToString(CultureInfo.InvariantCulture) : string.Empty;
                pixel["error"] = isValid ? string.Empty : "1";
                answer[key] = pixel;
            }
        }
        return answer;
    }

    private static double Number(JsonObject pixel, string key, double fallback)
    {
        return pixel[key] is JsonValue value && value.TryGetValue<string>(out var text)
            && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : fallback;
    }

    private static string InfoText(IEnumerable<(string Name, string Value)> values)
    {
        return string.Concat(values.Select(pair => $"{pair.Name}:={pair.Value}\r\n"));
    }

    /// <summary>
    /// The values the items name: an item names each value whose name is the item or begins with it and a dot (c.1.pan
    /// names c.1.pan, c.1.pan.min, c.1.pan.max and c.1.pan.speed.max); no items name every value.
    /// </summary>
    private List<(string Name, string Value)> InfoValues(string[]? items)
    {
        lock (_lock)
        {
            var values = new List<(string Name, string Value)>
            {
                ("s.hardware.address", MacAddress),
                ("f.standby", $"{_standby}"),
                ("f.tally", _tallyOn ? "on" : "off"),
                ("f.tally.mode", _tallyMode),
            };
            foreach (var (name, axis) in new[] { ("pan", _pan), ("tilt", _tilt), ("zoom", _zoom) })
            {
                values.Add(($"c.1.{name}", $"{axis.Current}"));
                values.Add(($"c.1.{name}.min", $"{axis.Min}"));
                values.Add(($"c.1.{name}.max", $"{axis.Max}"));
                values.Add(($"c.1.{name}.speed.max", $"{axis.SpeedMax}"));
            }
            return values.Where(pair => items is null || items.Any(item => pair.Name == item || pair.Name.StartsWith(item + "."))).ToList();
        }
    }

    /// <summary>Livescope-Status of a refusal in standby: 510 while switching, else 509.</summary>
    private static string StandbyCode(int standby) => standby is 1 or 3 ? "510" : "509";

    private static Dictionary<string, string> ParseQuery(string query)
    {
        var result = new Dictionary<string, string>();
        foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var keyValue = pair.Split('=', 2);
            result.TryAdd(Uri.UnescapeDataString(keyValue[0]), keyValue.Length == 2 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty);
        }
        return result;
    }

    private static Task ReplyLinesAsync(HttpListenerResponse response, string lines)
    {
        return ReplyAsync(response, 200, "0", "text/plain", Encoding.UTF8.GetBytes(lines));
    }

    private static async Task ReplyAsync(HttpListenerResponse response, int status, string? livescopeStatus, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        if (livescopeStatus != null)
        {
            response.AddHeader("Livescope-Status", livescopeStatus);
        }
        response.ContentLength64 = body.Length;
        await response.OutputStream.WriteAsync(body);
        response.Close();
    }

    /// <summary>
    /// A baseline JPEG of one grey component, every 8x8 block mid-grey: each block codes DC difference 0 and end of
    /// block, with one-entry Huffman tables (code "0" of length 1 for symbol 0), so two bits a block.
    /// </summary>
    private static byte[] CreateBlankJpeg(int width, int height)
    {
        var jpeg = new List<byte>();
        jpeg.AddRange([0xFF, 0xD8]);
        jpeg.AddRange([0xFF, 0xE0, 0x00, 0x10, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0x00, 0x01, 0x01, 0x00, 0x00, 0x01, 0x00, 0x01, 0x00, 0x00]);
        jpeg.AddRange([0xFF, 0xDB, 0x00, 0x43, 0x00]);
        jpeg.AddRange(Enumerable.Repeat((byte)1, 64));
        jpeg.AddRange([0xFF, 0xC0, 0x00, 0x0B, 0x08, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 0x01, 0x01, 0x11, 0x00]);
        foreach (var tableClass in new byte[] { 0x00, 0x10 })
        {
            jpeg.AddRange([0xFF, 0xC4, 0x00, 0x14, tableClass, 0x01]);
            jpeg.AddRange(new byte[15]);
            jpeg.Add(0x00);
        }
        jpeg.AddRange([0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00]);
        var bits = (width + 7) / 8 * ((height + 7) / 8) * 2;
        jpeg.AddRange(new byte[bits / 8]);
        if (bits % 8 != 0)
        {
            jpeg.Add((byte)(0xFF >> (bits % 8)));
        }
        jpeg.AddRange([0xFF, 0xD9]);
        return jpeg.ToArray();
    }

    /// <summary>One axis: a value within limits, moving at a speed in a direction since a time, or still.</summary>
    private sealed class Axis(int value, int min, int max, int speedMax)
    {
        private double _value = value;
        private int _direction;
        private double _speed;
        private DateTime _since;

        public int Min { get; } = min;

        public int Max { get; } = max;

        public int SpeedMax { get; } = speedMax;

        public int Current => (int)Math.Round(Clamp(_value + _direction * _speed * (DateTime.UtcNow - _since).TotalSeconds));

        public double Clamp(double value) => Math.Clamp(value, Min, Max);

        public void Set(double value)
        {
            _value = Clamp(value);
            _direction = 0;
        }

        public void Move(int direction, double speed)
        {
            _value = Current;
            _direction = direction;
            _speed = Math.Clamp(speed, 0, SpeedMax);
            _since = DateTime.UtcNow;
        }

        public void Stop()
        {
            _value = Current;
            _direction = 0;
        }
    }
}
