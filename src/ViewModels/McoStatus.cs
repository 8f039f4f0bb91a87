/*
 * The EdgeBox status the status header shows.
 */
namespace RoleSettingApp.ViewModels;

public enum McoStatus
{
    Unregistered,
    Disconnected,
    Booting,
    Idle,
    Running,
    Busy
}
