/*
 * How a follower's group is given.
 */
namespace RoleSettingApp.Models.States;

public enum GroupType
{
    None,
    Range
}
