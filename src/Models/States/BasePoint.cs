/*
 * The point a follow-target index counts from.
 */
namespace RoleSettingApp.Models.States;

public enum BasePoint
{
    None,
    StageLeftEnd,
    StageRightEnd,
    MainTargetLeft,
    MainTargeRight,
    Main,
    Kind3
}
