/*
 * Derives per-camera and per-object analysis data from the active role set, the camera list and
 * the roles. A role set ties virtual camera IDs to role IDs through RelationshipsDiagram and
 * groups a leader role with follower roles through RoleDiagram, and every lookup walks these two
 * lists and then the roles list. CreateAnalysisCameraInformationList calls the single-camera
 * helpers for each camera and picks which ones to call by the camera's role post.
 * CreateAnalysisDetectionObjectInformationList joins detections with target objects. All methods
 * are static and build new lists without changing their inputs.
 */
using System.Collections.Generic;
using System.Linq;
using ImTools;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

public class AnalysisUtils
{
    public static RolePost GetRolePost(Camera camera, RoleSet roleSet, List<Role> roles)
    {
        // Only the first relationship for the camera's virtual ID counts; a camera with no
        // relationship, or whose role ID is not in roles, gets RolePost.None.
        var matchedRelationship = roleSet.RelationshipsDiagram.Find(x => x.VirtualCameraId == camera.VirtualCameraId);

        if (matchedRelationship != null)
        {
            var matchedRole = roles.Find(x => x.Id == matchedRelationship.RoleId);
            if (matchedRole != null)
                return matchedRole.Post;
        }

        return RolePost.None;
    }

    public static FollowTarget GetFollowTarget(Camera camera, RoleSet roleSet, List<Role> roles)
    {
        var matchedRelationship = roleSet.RelationshipsDiagram.Find(x => x.VirtualCameraId == camera.VirtualCameraId);

        if (matchedRelationship != null)
        {
            var matchedRole = roles.Find(x => x.Id == matchedRelationship.RoleId);
            // A matched role with no Follower settings gives FollowTarget.None, the same as an
            // unmatched camera.
            if (matchedRole?.Follower != null)
                return matchedRole.Follower.FollowTarget;
        }

        return FollowTarget.None;
    }

    //Return the virtual camera ID and the role post of the leader camera
    public static (string, RolePost) GetLeader(Camera camera, RoleSet roleSet, List<Role> roles)
    {
        var matchedRelationship = roleSet.RelationshipsDiagram.Find(x => x.VirtualCameraId == camera.VirtualCameraId);

        if (matchedRelationship != null)
        {
            var matchedRole = roles.Find(x => x.Id == matchedRelationship.RoleId);

            // Only a camera whose own role post is Follower can have a leader; every other post
            // falls through to the empty result.
            if (matchedRole != null && matchedRole.Post == RolePost.Follower)
            {
                // The first role group that lists this role among its followers decides the
                // leader, and the leader's camera is the first relationship that carries the
                // group's Leader role ID.
                var matchedRoleGroup = roleSet.RoleDiagram.Find(x => x.Follower.Contains(matchedRelationship.RoleId));

                if (matchedRoleGroup != null)
                {
                    var matchedRelationshipLeader =
                        roleSet.RelationshipsDiagram.Find(x => x.RoleId == matchedRoleGroup.Leader);

                    if (matchedRelationshipLeader != null)
                    {
                        // A leader role ID missing from roles yields RolePost.None, while its
                        // virtual camera ID is still returned.
                        var leaderRolePost = roles.FindFirst(x => x.Id == matchedRoleGroup.Leader)?.Post ?? RolePost.None;

                        return (matchedRelationshipLeader.VirtualCameraId.ToString(), leaderRolePost);
                    }
                }
            }
        }

        // An empty string means no leader; CreateAnalysisCameraInformationList stores it in Leader
        // unchanged.
        return (string.Empty, RolePost.None);
    }

    public static int GetDeviceCameraId(int virtualCameraId, List<Camera> cameras)
    {
        var camera = cameras.Find(x => x.VirtualCameraId == virtualCameraId);
        // -1 marks a virtual ID with no camera; IsFollowed counts only positive device IDs, so
        // there a device ID of 0 also counts as absent.
        return camera == null ? -1 : camera.Id;
    }

    public static bool IsCameraAssigned(int deviceCameraId, List<Camera> cameras, RoleSet roleSet)
    {
        // Maps each relationship's virtual ID back to a device ID and compares it; for example, a
        // camera with Id 3 and VirtualCameraId 7 is assigned when some relationship has
        // VirtualCameraId 7. A deviceCameraId of -1 matches any relationship whose virtual ID has
        // no camera.
        var matchedRelationship =
            roleSet.RelationshipsDiagram.Find(x => GetDeviceCameraId(x.VirtualCameraId, cameras) == deviceCameraId);
            
        return matchedRelationship != null;
    }

    public static bool IsFollowed(Camera currentCamera, RoleSet roleSet, List<Camera> cameras, List<Role> roles)
    {
        // Stays false unless a follower role of a group led by one of this camera's roles is bound
        // to a virtual camera that exists in cameras with a positive device ID.
        var isFollowed = false;

        //==========================================
        //To search for follower of currentCamera
        //1. Find role IDs of currentCamera
        var currentCameraRoleIds = roleSet.RelationshipsDiagram.Where(x => x.VirtualCameraId == currentCamera.VirtualCameraId)
            .Select(y => y.RoleId);

        //2. Find role ID of 'Follower'
        var postFollowerRoleIds = roles.Where(x => x.Post == RolePost.Follower)
            .Select(y => y.Id);

        //3. Filter the followers of currentCamera's role groups that match with postFollowerRoleIds
        //So now we have followerRoleIds from currentCamera
        if (postFollowerRoleIds.Count() > 0)
        {
            // A camera can hold several roles, so groups led by any of them are included, and
            // their follower lists are flattened.
            var followerRoleIds = roleSet.RoleDiagram
                .Where(x => currentCameraRoleIds.Contains(x.Leader))
                .SelectMany(y => y.Follower)
                .Where(z => postFollowerRoleIds.Contains(z));

            //==========================================
            //To search for virtualCameraId from followerRoleId
            if (followerRoleIds.Count() > 0)
            {
                //4. Find virtual camera ID of followerRoleId
                //NOTE: Due to a bug in the role setting, there might be a cases where there's follower role id in the roleDiagram but NOT in its RelationshipsDiagram 
                //so there might be a role id left without a paired virtual camera id in the step below. Here we need to prepare for the possible failure.
                var validFollowerRoleIds = followerRoleIds.Where(x => roleSet.RelationshipsDiagram.Any(y => y.RoleId == x));

                // These are deferred LINQ queries, so each Count() re-runs the chain; the Count
                // checks only skip work and do not change the result.
                if (validFollowerRoleIds.Count() > 0)
                {
                    // Example: the camera has role 10, RoleDiagram has a group with Leader 10 and
                    // Follower [11], role 11 has post Follower, and RelationshipsDiagram binds
                    // role 11 to virtual ID 5; if cameras holds VirtualCameraId 5 with Id 2, the
                    // result is true.
                    isFollowed = roleSet.RelationshipsDiagram
                        .Where(x => validFollowerRoleIds.Contains(x.RoleId) && GetDeviceCameraId(x.VirtualCameraId, cameras) > 0)
                        .Select(y => y.VirtualCameraId).Count() > 0;
                }
            }
        }

        return isFollowed;
    }

    public static List<AnalysisCameraInformation> CreateAnalysisCameraInformationList(List<Camera> cameras, RoleSet activeRoleSet, List<Role> roles)
    {
        var analysisCameraInformationList = new List<AnalysisCameraInformation>();

        foreach (var camera in cameras)
        {
            var analysisCameraInformation = new AnalysisCameraInformation(camera);

            // With no active role set, every entry keeps its defaults: not assigned, the default
            // RolePost, an empty Leader and not followed.
            if (activeRoleSet != null)
            {
                analysisCameraInformation.IsAssigned = IsCameraAssigned(camera.Id, cameras, activeRoleSet);
                analysisCameraInformation.RolePost = GetRolePost(camera, activeRoleSet, roles);

                // Follow target and leader are computed only for followers, and IsFollowed only
                // for free cameras, so those fields keep their defaults for every other post.
                if (analysisCameraInformation.RolePost == RolePost.Follower)
                {
                    analysisCameraInformation.FollowTarget = GetFollowTarget(camera, activeRoleSet, roles);
                    (analysisCameraInformation.Leader, analysisCameraInformation.LeaderRolePost) = GetLeader(camera, activeRoleSet, roles);
                }
                else if (analysisCameraInformation.RolePost == RolePost.Free)
                {
                    analysisCameraInformation.IsFollowed = IsFollowed(camera, activeRoleSet, cameras, roles);
                }
            }

            analysisCameraInformationList.Add(analysisCameraInformation);
        }

        return analysisCameraInformationList;
    }

    public static List<AnalysisDetectionObjectInformation> CreateAnalysisDetectionObjectInformationList(
        List<DetectionObject> detectionObjects,
        List<TargetObject> targetObjects)
    {
        List<AnalysisDetectionObjectInformation> analysisDetectionObjectInformationList = new(); //returned list

        //First, populating List<AnalysisDetectionObjectInformation> with List<DetectionObject>
        foreach (var detectionObject in detectionObjects ?? new List<DetectionObject>())
        {
            if (detectionObject != null)
            {
                analysisDetectionObjectInformationList.Add(new AnalysisDetectionObjectInformation(detectionObject));
            }
        }

        //Next, populate CameraIds of List<AnalysisDetectionObjectInformation> by comparing with Object IDs with List<TargetObject>
        foreach (var targetObject in targetObjects ?? new List<TargetObject>())
        {
            if (targetObject?.ObjectIds != null)
            {
                foreach (var objectId in targetObject.ObjectIds)
                {
                    // Only the first detection with a matching Id gets the camera. Object IDs with
                    // no detection are ignored, and a target object that lists the same ID twice
                    // adds its camera ID twice.
                    var targetIndex = analysisDetectionObjectInformationList.FindIndex(x => x.DetectionObject.Id == objectId);

                    if (targetIndex >= 0)
                    {
                        analysisDetectionObjectInformationList[targetIndex].CameraIds.Add(targetObject.CameraId);
                    }
                }
            }
        }

        return analysisDetectionObjectInformationList;
    }
}
