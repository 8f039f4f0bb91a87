/*
 * The buttons a message dialog offers.
 */
namespace RoleSettingApp.Models.States;

public enum MessageButtonType
{
    Ok,
    OkCancel,
    ApplyGet
}
