/*
 * Holds a leader id with its follower ids and compares groups by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RoleSettingApp.Models.States;

public class RoleGroup : Common.IValueComparable
{
    public int Leader { get; set; }
    public List<int> Follower { get; set; } = [];
    public bool ValueEquals(object? obj)
    {
        if (obj is RoleGroup roleGroupNew)
        {
            var leaderComparer = roleGroupNew.Leader == Leader;
            // With the same follower list reference, both null included, only the leader is
            // compared; one null list means the groups are unequal.
            if(roleGroupNew.Follower == this.Follower)
            {
                return leaderComparer;
            }
            else if(roleGroupNew.Follower == null || this.Follower == null)
            {
                return false;
            }
            else
            {
                // Follower order matters: [1, 2] does not match [2, 1].
                var followerComparer = Enumerable.SequenceEqual(roleGroupNew.Follower, this.Follower);
                return leaderComparer && followerComparer;
            }
            
        }
        return this.Equals(obj);
    }
}
