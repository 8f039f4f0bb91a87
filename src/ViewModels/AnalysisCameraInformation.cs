/*
 * Holds one camera's analysis results, which AnalysisUtils.CreateAnalysisCameraInformationList
 * fills in: whether the camera is assigned, its role post, its follow target and leader, and
 * whether a free camera is followed. The computed properties combine these values, so a free
 * camera that is followed, or a follower whose target is neither All nor None, gets its target
 * colored and its target line displayed.
 */
using System.Diagnostics.CodeAnalysis;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

public class AnalysisCameraInformation
{
    [SetsRequiredMembers]
    public AnalysisCameraInformation(Camera camera)
    {
        Camera = camera;
    }

    public string Leader { get; set; } = string.Empty;
    public required Camera Camera { get; set; }
    public bool IsAssigned { get; set; }
    public RolePost RolePost { get; set; }
    public FollowTarget FollowTarget { get; set; }
    public required bool IsFollowed { get; set; }
    public RolePost LeaderRolePost { get; set; }

    public bool IsFreeCameraFollowed
    {
        get { return RolePost == RolePost.Free && IsFollowed; }
    }

    public bool IsFollowerCameraNotAll
    {
        get
        {
            return RolePost == RolePost.Follower && FollowTarget != FollowTarget.All &&
                   FollowTarget != FollowTarget.None;
        }
    }

    public bool IsTargetColored
    {
        get { return IsFreeCameraFollowed || IsFollowerCameraNotAll; }
    }

    public bool IsTargetLineDisplayed
    {
        get { return IsFreeCameraFollowed || IsFollowerCameraNotAll; }
    }
}
