// Stand-in for the EdgeBox and its PTZ cameras, which can't be had here: reads the command line and runs the
// stand-in server on loopback addresses until Ctrl+C.
using System.Net;
using System.Net.Sockets;

namespace EdgeBoxStandIn;

internal static class Program
{
    private const string Usage =
        "usage: EdgeBoxStandIn [--edgebox-port PORT] [--camera [ADDRESS:]PORT,USER,PASSWORD,MAC[,MODEL]]... [--standby CAMERAPORT]...\n"
        + "                      [--pose CAMERAPORT,ADDRESS,PAN,TILT]...";

    private static int Main(string[] args)
    {
        var edgeBoxPort = 50080;
        var cameras = new List<string[]>();
        var standbyPorts = new HashSet<int>();
        var poseDevices = new Dictionary<int, PoseDevice>();
        for (var i = 0; i < args.Length; i += 2)
        {
            var value = i + 1 < args.Length ? args[i + 1] : null;
            var fields = value?.Split(',');
            var isValid = args[i] switch
            {
                "--edgebox-port" => int.TryParse(value, out edgeBoxPort),
                "--camera" => fields?.Length is 4 or 5 && Endpoint(fields[0]) is not null,
                "--standby" => int.TryParse(value, out var port) && standbyPorts.Add(port),
                "--pose" => fields?.Length == 4 && int.TryParse(fields[0], out var posePort)
                    && IPAddress.TryParse(fields[1], out var address) && address.AddressFamily == AddressFamily.InterNetwork
                    && int.TryParse(fields[2], out var pan) && int.TryParse(fields[3], out var tilt)
                    && poseDevices.TryAdd(posePort, new PoseDevice(fields[1], pan, tilt)),
                _ => false,
            };
            if (!isValid)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            if (args[i] == "--camera")
            {
                cameras.Add([.. Endpoint(fields![0])!, .. fields[1..]]);
            }
        }

        if (poseDevices.Keys.Any(port => !cameras.Any(f => int.Parse(f[1]) == port)))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        using var server = new StandInServer(edgeBoxPort, cameras.Select(f =>
            new CameraState(int.Parse(f[1]), f[2], f[3], f[4], f.Length > 5 ? f[5] : null, standbyPorts.Contains(int.Parse(f[1])))
            {
                Address = f[0],
                PoseDevice = poseDevices.GetValueOrDefault(int.Parse(f[1])),
            }));
        server.Start();
        Console.WriteLine($"EdgeBox stand-in: http://127.0.0.1:{edgeBoxPort}/-wvedge-/");
        foreach (var camera in server.Cameras)
        {
            var standby = camera.StandbyStatus == CameraState.Idle ? string.Empty : " (standby)";
            var pose = camera.PoseDevice is { } p ? $", pose device {p.Address} pan {p.Pan} tilt {p.Tilt}" : string.Empty;
            Console.WriteLine($"camera stand-in {camera.MacAddress} {camera.ModelName}: http://{camera.Address}:{camera.Port}/ user {camera.UserName}{standby}{pose}");
        }
        Console.WriteLine("Ctrl+C stops.");

        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.Wait();
        return 0;
    }

    /// <summary>A camera's [ADDRESS:]PORT as its loopback address (127.0.0.1 when not given) and port, or null.</summary>
    private static string[]? Endpoint(string field) => field.Split(':') switch
    {
        [var port] when int.TryParse(port, out _) => ["127.0.0.1", port],
        [var address, var port] when int.TryParse(port, out _) && IPAddress.TryParse(address, out var ip) && IPAddress.IsLoopback(ip) => [address, port],
        _ => null,
    };
}
