/*
 * Static helpers that read role and role-set data. They answer four questions: whether a follower
 * lacks a leader it needs, which leader a follower has in a role set, which Free role to offer as
 * a default leader, and whether a follower tracks by close-up. They keep no state.
 */
using System.Collections.Generic;
using System.Linq;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class RoleUtils
    {
        public static bool IsRoleDiagramWarn(int leader, Role? role)
        {
            // Non-followers never warn, and neither does a follower whose leader id is positive.
            if (role?.Post != RolePost.Follower || leader > 0)
                return false;
            var follower = role?.Follower;
            // After the guard, hasNoLeader holds only for leader 0. A leader is needed for
            // same-target following, for either iso zoom, or for base-point following when the
            // base point is Main or Kind3 or the main target is excluded. For example, a Same
            // follower with leader 0 warns.
            bool hasNoLeader = leader == 0,
                isSameTarget = follower?.FollowTarget == FollowTarget.Same,
                isIsoZoom = follower?.Zoom is ZoomKind.IsoCenter or ZoomKind.IsoPoint,
                isBasePointTarget = follower?.FollowTarget == FollowTarget.BasePoint,
                isMainBasePoint = follower?.FollowTargetOptions?.BasePoint is BasePoint.Main or BasePoint.Kind3,
                excludesMainTarget = follower?.FollowTargetOptions?.ExcludeMainTarget == true,
                needsBasePointLeader = isBasePointTarget && (isMainBasePoint || excludesMainTarget),
                needsLeader = isSameTarget || isIsoZoom || needsBasePointLeader;
            return hasNoLeader && needsLeader;
        }
        
        public static int GetLeader(int follower, List<RoleSet> roleSetList, int roleSetId)
        {
            // Single expects the follower in exactly one diagram entry of the matching set; with
            // no match, FirstOrDefault gives 0.
            return roleSetList
                .Where(rs => rs.Id == roleSetId && rs.RoleDiagram.Any(rd => rd.Follower != null && rd.Follower.Contains(follower)))
                .Select(rs => rs.RoleDiagram.Single(rd => rd.Follower != null && rd.Follower.Contains(follower)).Leader)
                .FirstOrDefault();
        }

        public static int GetFirstMainRoleId(List<Role> roles, int currentRoleId)
        {
            int firstMainRoleId = 0;

            if(roles is not null)
            {
                // Takes the lowest id among Free roles other than currentRoleId; for example, Free
                // ids 7 and 3 with current 3 give 7. The result is 0 when there is none or when
                // roles is null.
                firstMainRoleId = roles.FindAll(role => role.Id != currentRoleId && role.Post == RolePost.Free)
                .Select(r => r.Id)
                .OrderBy(id => id)
                .FirstOrDefault();
            }

            return firstMainRoleId;
        }

        public static bool IsCloseUpFollowing(Role? role)
        {
            return IsCloseUpFollowing(role?.Follower?.CloseUp?.Enabled, role?.Follower?.Zoom, role?.Follower?.FollowTarget);
        }

        public static bool IsCloseUpFollowing(bool? closeUpFollowing, ZoomKind? zoomKind, FollowTarget? followTarget)
        {
            // True only when close-up is enabled, zoom is Size and the target is Same, IsoCenter,
            // IsoPoint or BasePoint.
            if (closeUpFollowing == true 
                && followTarget != null && (followTarget == FollowTarget.Same
                    || followTarget == FollowTarget.IsoCenter
                    || followTarget == FollowTarget.IsoPoint
                    || followTarget == FollowTarget.BasePoint)
                && zoomKind == ZoomKind.Size)
            {
                return true;
            }

            return false;
        }
    }
}
