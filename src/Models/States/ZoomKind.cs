/*
 * How a follower's zoom follows its target.
 */
namespace RoleSettingApp.Models.States;

public enum ZoomKind
{
    None,
    Size,
    Forward,
    Reverse,
    IsoCenter,
    IsoPoint
}
