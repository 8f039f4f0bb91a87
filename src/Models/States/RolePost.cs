/*
 * The post of a role; the last two serve only as drawing categories of the analysis map.
 */
namespace RoleSettingApp.Models.States;

public enum RolePost
{
    None,
    Free,
    Follower,
    Fix,
    FreeCameraFollowed,
    FollowerNotAll
}
