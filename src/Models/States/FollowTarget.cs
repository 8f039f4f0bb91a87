/*
 * Whom a follower role follows.
 */
namespace RoleSettingApp.Models.States;

public enum FollowTarget
{
    None,
    Same,
    StageLeftEnd,
    StageRightEnd,
    All,
    BasePoint,
    Group,
    IsoCenter,
    IsoPoint
}
