/*
 * The EdgeBox's machine status. Off is 0, the status before any successful read and after a failed one; None and Shutdown are other names of it.
 */
namespace RoleSettingApp.Models.States;

public enum MachineStatus
{
    Off = 0,
    None = Off,
    Shutdown = Off,
    Busy,
    Running,
    Idle,
    Booting,
    Unknown,
    FatalError,
    Initialized,
    Runnable,
    Unconfigured,
    Connecting,
    Connected,
    Disconnecting
}
