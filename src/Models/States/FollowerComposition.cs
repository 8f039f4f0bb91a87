/*
 * How a follower composes its shot.
 */
namespace RoleSettingApp.Models.States;

public enum FollowerComposition
{
    None,
    Manual,
    FaceDirection
}
