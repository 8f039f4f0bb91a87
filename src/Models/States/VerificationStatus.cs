/*
 * The verdict on a prerequisite verification item.
 */
namespace RoleSettingApp.Models.States;

public enum VerificationStatus
{
    Unavailable,
    Ok,
    Warn,
    Failed
}
