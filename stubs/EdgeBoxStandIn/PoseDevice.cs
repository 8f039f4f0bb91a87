// Stand-in for the pose device a PTZ camera can carry, which can't be had here: its address and the pan and tilt it
// reports, as given on the command line.
namespace EdgeBoxStandIn;

/// <summary>A connected pose device: its IPv4 address, and its pan and tilt in 1/100 degree.</summary>
public sealed record PoseDevice(string Address, int Pan, int Tilt);
