/*
 * The stage end a group index counts from.
 */
namespace RoleSettingApp.Models.States;

public enum GroupBasePoint
{
    None,
    StageLeftEnd,
    StageRightEnd
}
