/*
 * The EdgeBox licence status.
 */
namespace RoleSettingApp.Models.States;

public enum LicenseStatusType
{
    NotRegistered,
    Valid,
    ExpiringSoon,
    Invalid
}
