/*
 * The EdgeBox licence model.
 */
namespace RoleSettingApp.Models.States;

public enum LicenseModelType
{
    None,
    Trial,
    Unit,
    Term,
    Permanent
}
