// Stand-in for the EdgeBox and its PTZ cameras, which can't be had here: reads the command line and runs the
// stand-in server on 127.0.0.1 until Ctrl+C.
using System.Net;
using System.Net.Sockets;

namespace EdgeBoxStandIn;

internal static class Program
{
    private const string Usage =
        "usage: EdgeBoxStandIn [--edgebox-port PORT] [--camera PORT,USER,PASSWORD,MAC[,MODEL]]... [--standby CAMERAPORT]...\n"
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
                "--camera" => fields?.Length is 4 or 5 && int.TryParse(fields[0], out _),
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
                cameras.Add(fields!);
            }
        }

        if (poseDevices.Keys.Any(port => !cameras.Any(f => int.Parse(f[0]) == port)))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        using var server = new StandInServer(edgeBoxPort, cameras.Select(f =>
            new CameraState(int.Parse(f[0]), f[1], f[2], f[3], f.Length > 4 ? f[4] : null, standbyPorts.Contains(int.Parse(f[0])))
            {
                PoseDevice = poseDevices.GetValueOrDefault(int.Parse(f[0])),
            }));
        server.Start();
        Console.WriteLine($"EdgeBox stand-in: http://127.0.0.1:{edgeBoxPort}/-wvedge-/");
        foreach (var camera in server.Cameras)
        {
            var standby = camera.StandbyStatus == CameraState.Idle ? string.Empty : " (standby)";
            var pose = camera.PoseDevice is { } p ? $", pose device {p.Address} pan {p.Pan} tilt {p.Tilt}" : string.Empty;
            Console.WriteLine($"camera stand-in {camera.MacAddress} {camera.ModelName}: http://127.0.0.1:{camera.Port}/ user {camera.UserName}{standby}{pose}");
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
}
