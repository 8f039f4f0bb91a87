/*
 * The edit state of the role-set settings.
 */
namespace RoleSettingApp.Models.States;

public enum EditState
{
    None,
    Unedit,
    Editing,
    Applying
}
