/*
 * The progress of a settings import.
 */
namespace RoleSettingApp.Models.States;

public enum ImportStatus
{
    Standby,
    Loaded,
    Ready,
    Error,
    Done
}
