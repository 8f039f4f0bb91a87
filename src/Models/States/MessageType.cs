/*
 * The kind of a message dialog.
 */
namespace RoleSettingApp.Models.States;

public enum MessageType
{
    Confirm,
    Warning,
    Error
}
