/*
 * The EdgeBox control commands.
 */
namespace RoleSettingApp.Models.States;

public enum ControlCommandType
{
    Start,
    Stop
}
