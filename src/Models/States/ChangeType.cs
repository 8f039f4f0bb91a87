/*
 * What the last video state change was.
 */
namespace RoleSettingApp.Models.States;

public enum ChangeType
{
    Initial,
    Video,
    ValueChanged,
    Increased,
    Decreased,
    Restored
}
