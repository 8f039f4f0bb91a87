// Stand-in for the EdgeBox (the server that analyses the stage and commands the PTZ cameras), which can't be had
// here: it keeps what the program posts under /-wvedge-/ and answers from it. It computes no tracking, calibration
// or analysis: those answers are empty or neutral, built from what it holds.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace EdgeBoxStandIn;

/// <summary>
/// What the EdgeBox holds, and its answers to the program's requests. Lists are kept by id and returned in id
/// order, as posted; its licence answer always refuses.
/// </summary>
public sealed class EdgeBoxState
{
    private const string PathPrefix = "/-wvedge-/";
    /// <summary>Marker points each device camera needs for a calibration run to succeed.</summary>
    private const int RequiredMarkerPoints = 4;

    /// <summary>Posted lists: path, the key of the array in the bodies, the key of an item's id.</summary>
    private static readonly Dictionary<string, (string Key, string Id)> Lists = new()
    {
        ["device/cameras"] = ("cameras", "cameraId"),
        ["mco/overhead-cameras"] = ("cameras", "cameraId"),
        ["mco/virtual-cameras"] = ("virtualCameras", "cameraId"),
        ["mco/role-sets"] = ("roleSets", "id"),
        ["mco/roles"] = ("roles", "id"),
        ["mco/cameras"] = ("cameras", "cameraId"),
    };

    private static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    private readonly object _lock = new();
    private readonly IReadOnlyList<CameraState> _cameras;
    private readonly Dictionary<string, SortedDictionary<int, JsonObject>> _lists =
        Lists.Keys.ToDictionary(path => path, _ => new SortedDictionary<int, JsonObject>());
    private readonly JsonObject _settings = new()
    {
        ["tallyLock"] = "OFF",
        ["tallyLockMode"] = "SIZE",
        ["retargetPolicy"] = new JsonObject { ["subjectOrderChange"] = false, ["stageEntry"] = true },
    };
    private JsonObject _stage = new() { ["width"] = 500, ["height"] = 400, ["horizontalOffset"] = -100, ["verticalOffset"] = -100 };
    private List<JsonObject> _noTrackAreas = NormalizeNoTrackAreas([]);
    private JsonObject _calibration = new()
    {
        ["baselineDistance"] = 200,
        ["markers"] = new JsonArray(Enumerable.Range(1, 5)
            .Select(id => (JsonNode)new JsonObject { ["id"] = id, ["position"] = new JsonObject { ["x"] = 0, ["y"] = 0, ["z"] = 0 } })
            .ToArray()),
        ["cameras"] = new JsonArray(),
        ["overheadCameras"] = new JsonArray(),
        ["floorMarkerId"] = 1,
        ["flipMode"] = "AUTO",
    };
    private JsonObject? _calibrationResult;
    private string _status = "IDLE";
    private int _activeRoleSetId;

    /// <param name="cameras">The camera stand-ins: a stored camera whose address is loopback and whose port is one of
    /// theirs is connected while that stand-in answers.</param>
    public EdgeBoxState(IReadOnlyList<CameraState> cameras)
    {
        _cameras = cameras;
    }

    /// <summary>IDLE or RUNNING.</summary>
    public string Status { get { lock (_lock) { return _status; } } }

    public int ActiveRoleSetId { get { lock (_lock) { return _activeRoleSetId; } } }

    /// <summary>What GET of a path under /-wvedge-/ answers, e.g. Read("mco/calibration").</summary>
    public string Read(string path) => Handle("GET", PathPrefix + path, string.Empty).Body;

    public async Task HandleAsync(HttpListenerContext context)
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        var (status, json) = Handle(context.Request.HttpMethod, context.Request.Url!.AbsolutePath, await reader.ReadToEndAsync());
        var body = Encoding.UTF8.GetBytes(json);
        var response = context.Response;
        response.StatusCode = status;
        response.ContentType = "application/json; charset=utf-8";
        response.AddHeader("API-Version", "2.0");
        response.ContentLength64 = body.Length;
        await response.OutputStream.WriteAsync(body);
        response.Close();
    }

    /// <summary>Answers one request: the HTTP status and the JSON body.</summary>
    public (int Status, string Body) Handle(string method, string path, string body)
    {
        if (!path.StartsWith(PathPrefix))
        {
            return NotFound();
        }

        var route = path[PathPrefix.Length..].Trim('/');
        JsonObject? request;
        try
        {
            request = body.Trim().Length == 0 ? null : JsonNode.Parse(body) as JsonObject;
        }
        catch (JsonException)
        {
            return BadRequest();
        }

        lock (_lock)
        {
            return method switch
            {
                "GET" => Get(route),
                "POST" => request is null ? BadRequest() : Post(route, request),
                "DELETE" => Delete(route),
                _ => NotFound(),
            };
        }
    }

    private (int, string) Get(string route)
    {
        switch (route)
        {
            case "mco/start":
                if (!_lists["mco/role-sets"].ContainsKey(_activeRoleSetId))
                {
                    return NotFound();
                }
                _status = "RUNNING";
                return Success();
            case "mco/stop":
                _status = "IDLE";
                return Success();
        }

        var deviceCameras = _lists["device/cameras"].Values;
        JsonNode? answer = route switch
        {
            "mco/status" => new JsonObject
            {
                ["status"] = _status,
                ["performance"] = new JsonObject { ["fps"] = 0.0, ["score"] = new JsonObject { ["level"] = 0, ["status"] = "STABLE" } },
            },
            "mco/active-role-set" => new JsonObject { ["id"] = _activeRoleSetId },
            "mco/license" => new JsonObject { ["status"] = "NOTREGISTERED", ["model"] = "NONE", ["feature"] = "NONE" },
            "device/cameras" or "mco/overhead-cameras" => new JsonObject
            {
                ["cameras"] = Array(_lists[route].Values.Select(camera => WithConnection(camera, route == "device/cameras"))),
            },
            "mco/virtual-cameras" or "mco/role-sets" or "mco/roles" or "mco/cameras" => new JsonObject { [Lists[route].Key] = Array(_lists[route].Values) },
            "mco/settings" => _settings.DeepClone(),
            "mco/stage" => _stage.DeepClone(),
            "mco/no-track-areas" => new JsonObject { ["noTrackAreas"] = Array(_noTrackAreas) },
            "mco/calibration" => CalibrationAnswer(),
            "mco/verification" => new JsonObject { ["verification"] = new JsonObject { ["items"] = VerificationItems() } },
            "mco/field-of-view" => new JsonObject
            {
                ["cameras"] = Array(deviceCameras.Select(camera => new JsonObject
                {
                    ["cameraId"] = Int(camera["cameraId"]),
                    ["orientation"] = camera["orientation"]?.DeepClone(),
                    ["length"] = null,
                    ["angle"] = new JsonObject { ["horizontal"] = FindCamera(camera)?.Zoom },
                })),
            },
            "mco/detection-objects" => new JsonObject { ["detectionObjects"] = new JsonArray() },
            "mco/target-objects" => new JsonObject
            {
                ["targetObjects"] = Array(deviceCameras.Select(camera => new JsonObject { ["cameraId"] = Int(camera["cameraId"]), ["objectIds"] = new JsonArray() })),
            },
            "mco/visualization/detection" => new JsonObject
            {
                ["detection"] = Array(deviceCameras.Select(camera => new JsonObject { ["cameraId"] = Int(camera["cameraId"]), ["objects"] = new JsonArray() })),
            },
            "device/poses" => new JsonObject
            {
                ["poses"] = Array(deviceCameras
                    .Select(camera => (Id: Int(camera["cameraId"]), Pose: FindCamera(camera)?.PoseDevice))
                    .Where(item => item.Pose is not null)
                    .Select(item => new JsonObject
                    {
                        ["id"] = item.Id,
                        ["connectionStatus"] = "CONNECTED",
                        ["address"] = new JsonObject { ["v4"] = item.Pose!.Address, ["v6"] = null },
                        ["pan"] = item.Pose.Pan,
                        ["tilt"] = item.Pose.Tilt,
                    })),
            },
            _ => null,
        };
        return answer is null ? NotFound() : (200, answer.ToJsonString(JsonOptions));
    }

    private (int, string) Post(string route, JsonObject body)
    {
        if (Lists.TryGetValue(route, out var list))
        {
            if (body[list.Key] is not JsonArray items || items.Any(item => item is not JsonObject || Int(item[list.Id]) is null))
            {
                return BadRequest();
            }
            foreach (var item in items)
            {
                _lists[route][Int(item![list.Id])!.Value] = (JsonObject)item.DeepClone();
            }
            return Success();
        }

        switch (route)
        {
            case "mco/active-role-set":
                if (Int(body["id"]) is not int id || !_lists["mco/role-sets"].ContainsKey(id))
                {
                    return NotFound();
                }
                _activeRoleSetId = id;
                return Success();
            case "mco/settings":
                Merge(_settings, body);
                return Success();
            case "mco/stage":
                _stage = (JsonObject)body.DeepClone();
                return Success();
            case "mco/no-track-areas":
                if (body["noTrackAreas"] is not JsonArray areas || areas.Any(area => area is not JsonObject || Int(area["id"]) is null))
                {
                    return BadRequest();
                }
                _noTrackAreas = NormalizeNoTrackAreas(areas.Cast<JsonObject>());
                return Success();
            case "mco/calibration":
                return Str(body["action"]) switch
                {
                    "EXECUTE" => ExecuteCalibration(body),
                    "RESTORE" => RestoreCalibration(body),
                    _ => BadRequest(),
                };
        }

        // mco/roles/{id}, mco/cameras/{id}: merged into the stored item.
        var parts = route.Split('/');
        if (parts.Length == 3 && (route.StartsWith("mco/roles/") || route.StartsWith("mco/cameras/")))
        {
            if (!int.TryParse(parts[2], out var itemId) || !_lists[$"{parts[0]}/{parts[1]}"].TryGetValue(itemId, out var item))
            {
                return NotFound();
            }
            Merge(item, body);
            return Success();
        }

        // mco/calibration/cameras/{cameraId}/{markerId}, mco/calibration/overhead-cameras/{cameraId}/{markerId}
        if (parts.Length == 5 && route.StartsWith("mco/calibration/")
            && int.TryParse(parts[3], out var cameraId) && int.TryParse(parts[4], out var markerId))
        {
            return parts[2] switch
            {
                "cameras" => CaptureMarkerPoint("device/cameras", "cameras", cameraId, markerId, body),
                "overhead-cameras" => CaptureMarkerPoint("mco/overhead-cameras", "overheadCameras", cameraId, markerId, body),
                _ => NotFound(),
            };
        }
        return NotFound();
    }

    private (int, string) Delete(string route)
    {
        var slash = route.LastIndexOf('/');
        return slash > 0 && _lists.TryGetValue(route[..slash], out var items)
            && int.TryParse(route[(slash + 1)..], out var id) && items.Remove(id)
            ? Success()
            : NotFound();
    }

    /// <summary>The run's parameters are kept; it succeeds when every device camera has enough marker points.</summary>
    private (int, string) ExecuteCalibration(JsonObject body)
    {
        foreach (var key in new[] { "baselineDistance", "floorMarkerId", "flipMode" })
        {
            if (body[key] is not null)
            {
                _calibration[key] = body[key]!.DeepClone();
            }
        }

        var points = (_calibration["cameras"] as JsonArray ?? []).OfType<JsonObject>()
            .ToDictionary(
                camera => Int(camera["id"]) ?? 0,
                camera => (camera["points"] as JsonArray ?? []).OfType<JsonObject>()
                    .Count(point => MarkerIds().Contains(Int(point["id"]) ?? 0) && Int(point["pan"]) is not null && Int(point["tilt"]) is not null));
        var isValid = Int(_calibration["baselineDistance"]) > 0
            && MarkerIds().Contains(Int(_calibration["floorMarkerId"]) ?? 0)
            && _lists["device/cameras"].Count > 0
            && _lists["device/cameras"].Keys.All(id => points.GetValueOrDefault(id) >= RequiredMarkerPoints);
        _calibrationResult = new JsonObject
        {
            ["status"] = isValid ? "SUCCESS" : "INVALID_PARAM",
            ["lastCompletedTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        };
        return Success();
    }

    /// <summary>Replaces the calibration with the body; missing camera lists are kept as [].</summary>
    private (int, string) RestoreCalibration(JsonObject body)
    {
        var calibration = (JsonObject)body.DeepClone();
        calibration.Remove("action");
        calibration.Remove("calibrationResult");
        foreach (var key in new[] { "cameras", "overheadCameras" })
        {
            if (calibration[key] is not JsonArray)
            {
                calibration[key] = new JsonArray();
            }
        }
        _calibration = calibration;
        return Success();
    }

    /// <summary>Stores {id: markerId, pan, tilt}: pan/tilt of the camera's stand-in when it answers, else of the body.</summary>
    private (int, string) CaptureMarkerPoint(string camerasPath, string calibrationKey, int cameraId, int markerId, JsonObject body)
    {
        if (!_lists[camerasPath].TryGetValue(cameraId, out var camera) || !MarkerIds().Contains(markerId))
        {
            return NotFound();
        }

        var standIn = FindCamera(camera);
        var point = new JsonObject
        {
            ["id"] = markerId,
            ["pan"] = standIn is null ? body["pan"]?.DeepClone() : standIn.Pan,
            ["tilt"] = standIn is null ? body["tilt"]?.DeepClone() : standIn.Tilt,
        };
        if (_calibration[calibrationKey] is not JsonArray entries)
        {
            _calibration[calibrationKey] = entries = new JsonArray();
        }
        var entry = entries.OfType<JsonObject>().FirstOrDefault(e => Int(e["id"]) == cameraId);
        if (entry is null)
        {
            entries.Add(entry = new JsonObject { ["id"] = cameraId, ["points"] = new JsonArray() });
        }
        if (entry["points"] is not JsonArray points)
        {
            entry["points"] = points = new JsonArray();
        }
        var index = points.Select(p => Int(p?["id"])).ToList().IndexOf(markerId);
        if (index < 0)
        {
            points.Add(point);
        }
        else
        {
            points[index] = point;
        }
        return Success();
    }

    private JsonObject CalibrationAnswer()
    {
        var answer = (JsonObject)_calibration.DeepClone();
        answer["calibrationResult"] = _calibrationResult?.DeepClone();
        return answer;
    }

    private HashSet<int> MarkerIds()
    {
        return (_calibration["markers"] as JsonArray ?? []).Select(marker => Int(marker?["id"]) ?? 0).ToHashSet();
    }

    /// <summary>
    /// Item 1 (distance, cm) between the first two overhead cameras with a position, item 2 (angle, degrees) between
    /// them as seen from the stage centre on the floor; OK within the recommended range, WARN outside, FAILED
    /// without two positions.
    /// </summary>
    private JsonArray VerificationItems()
    {
        var positions = _lists["mco/overhead-cameras"].Values
            .Select(camera => camera["position"])
            .Where(p => Int(p?["x"]) is not null && Int(p?["y"]) is not null && Int(p?["z"]) is not null)
            .Select(p => new[] { (double)Int(p!["x"])!, (double)Int(p!["y"])!, (double)Int(p!["z"])! })
            .Take(2)
            .ToList();
        double? distance = null;
        double? angle = null;
        if (positions.Count == 2)
        {
            var centre = new[]
            {
                (Int(_stage["horizontalOffset"]) ?? 0) + (Int(_stage["width"]) ?? 0) / 2.0,
                (Int(_stage["verticalOffset"]) ?? 0) + (Int(_stage["height"]) ?? 0) / 2.0,
                0,
            };
            var a = positions[0].Select((v, i) => v - centre[i]).ToArray();
            var b = positions[1].Select((v, i) => v - centre[i]).ToArray();
            distance = Math.Round(Math.Sqrt(positions[0].Select((v, i) => (v - positions[1][i]) * (v - positions[1][i])).Sum()), 1);
            var lengths = Math.Sqrt(a.Sum(v => v * v)) * Math.Sqrt(b.Sum(v => v * v));
            angle = lengths == 0 ? null : Math.Round(Math.Acos(Math.Clamp(a.Select((v, i) => v * b[i]).Sum() / lengths, -1, 1)) * 180 / Math.PI, 1);
        }
        return new JsonArray(VerificationItem(1, "distance", distance, 200, 1000), VerificationItem(2, "angle", angle, 30, 90));
    }

    private static JsonObject VerificationItem(int id, string name, double? value, double minimum, double maximum)
    {
        return new JsonObject
        {
            ["id"] = id,
            ["name"] = name,
            ["result"] = new JsonObject { [name] = value },
            ["recommended"] = new JsonObject { ["minimum"] = minimum, ["maximum"] = maximum },
            ["status"] = value is null ? "FAILED" : value >= minimum && value <= maximum ? "OK" : "WARN",
        };
    }

    /// <summary>
    /// The stored camera with macAddress, connectionStatus and modelName of the stand-in answering for it, and its
    /// sub-device connected when it is a device camera whose stand-in carries a pose device.
    /// </summary>
    private JsonObject WithConnection(JsonObject camera, bool isDeviceCamera)
    {
        var answer = (JsonObject)camera.DeepClone();
        var standIn = FindCamera(camera);
        if (answer["cameraConnectionInformation"] is JsonObject connection)
        {
            connection["macAddress"] = standIn?.MacAddress;
            connection["connectionStatus"] = standIn is null ? "DISCONNECTED" : "CONNECTED";
            connection["modelName"] = standIn?.ModelName;
        }
        var hasPoseDevice = isDeviceCamera && standIn?.PoseDevice is not null;
        answer["subDeviceConnectionInformation"] = new JsonObject { ["connectionStatus"] = hasPoseDevice ? "CONNECTED" : "DISCONNECTED" };
        return answer;
    }

    /// <summary>The camera stand-in answering at the stored address and port, if any.</summary>
    private CameraState? FindCamera(JsonObject camera)
    {
        var connection = camera["cameraConnectionInformation"] as JsonObject;
        var address = Str((connection?["address"] as JsonObject)?["v4"]);
        var port = Int(connection?["port"]);
        return _cameras.FirstOrDefault(standIn => standIn.Address == address && standIn.Port == port && standIn.IsAnswering);
    }

    /// <summary>The areas as posted, completed with the default areas of ids 1 to 4, in id order.</summary>
    private static List<JsonObject> NormalizeNoTrackAreas(IEnumerable<JsonObject> areas)
    {
        var list = areas.Select(area => (JsonObject)area.DeepClone()).ToList();
        for (var id = 1; id <= 4; id++)
        {
            if (!list.Any(area => Int(area["id"]) == id))
            {
                list.Add(new JsonObject { ["id"] = id, ["shape"] = "NONE", ["width"] = 150, ["height"] = 150, ["horizontalOffset"] = 0, ["verticalOffset"] = 0 });
            }
        }
        return list.OrderBy(area => Int(area["id"])).ToList();
    }

    private static void Merge(JsonObject target, JsonObject patch)
    {
        foreach (var (key, value) in patch)
        {
            if (value is JsonObject inner && target[key] is JsonObject existing)
            {
                Merge(existing, inner);
            }
            else
            {
                target[key] = value?.DeepClone();
            }
        }
    }

    private static JsonArray Array(IEnumerable<JsonNode> items) => new(items.Select(item => item.DeepClone()).ToArray());

    private static int? Int(JsonNode? node) => node is JsonValue value && value.TryGetValue<int>(out var number) ? number : null;

    private static string? Str(JsonNode? node) => node is JsonValue value && value.TryGetValue<string>(out var text) ? text : null;

    private static (int, string) Success() => (200, """{"code":"200","message":"Success."}""");

    private static (int, string) NotFound() => (404, """{"code":"404","message":"Not found."}""");

    private static (int, string) BadRequest() => (400, """{"code":"400","message":"Bad request."}""");
}
