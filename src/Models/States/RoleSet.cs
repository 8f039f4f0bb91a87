/*
 * Describes a role set by id, name, leader and follower groups, and camera-to-role relationships,
 * and compares two sets by value. Both diagrams are sorted before the comparison, so their list
 * order does not change the result; the nested comparers decide when two entries match.
 */
using System.Collections.Generic;
using System.Linq;

namespace RoleSettingApp.Models.States;

public class RoleSet : Common.IValueComparable
{
    public static readonly int MaxNameLength = 32;
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<RoleGroup> RoleDiagram { get; set; } = [];
    public List<Relationship> RelationshipsDiagram { get; set; } = [];
    public bool ValueEquals(object? obj)
    {
        if (obj is not null)
        {
            RoleSet? value2 = obj as RoleSet; 
            
            // Example: groups listed with leaders 2 then 1 match groups listed 1 then 2. OrderBy
            // is stable, so entries with equal keys keep their original order.
            if(value2 is not null && value2.Id == Id && value2.Name == Name &&
            Common.Utils.SequenceValueEquals(value2.RoleDiagram.OrderBy(rd => rd.Leader), RoleDiagram.OrderBy(rd => rd.Leader), new RoleDiagramComparer()) &&
            Common.Utils.SequenceValueEquals(value2.RelationshipsDiagram.OrderBy(rd => rd.VirtualCameraId), RelationshipsDiagram.OrderBy(rd => rd.VirtualCameraId), new RelationshipDiagramComparer())
            )
            {
                return true;
            }
        }
        
        return false;
    }

    public class RoleDiagramComparer : Common.IValueComparer<RoleGroup>
    {
        public bool ValueEquals(RoleGroup? value1, RoleGroup? value2)
        {
            // The same reference, both null included, matches; one null does not; otherwise
            // RoleGroup.ValueEquals decides.
            if (value1 == value2)
            {
                return true;
            }
            if( value1 is null || value2 is null)
            {
                return false;
            }
            return value1.ValueEquals(value2);
        }
    }
    public class RelationshipDiagramComparer : Common.IValueComparer<Relationship>
    {
        /// <summary>
        /// The null-conditional reads make two nulls equal and never match a null with an entry.
        /// </summary>
        public bool ValueEquals(Relationship? value1, Relationship? value2) => (value1?.VirtualCameraId == value2?.VirtualCameraId) 
                                                                                && (value1?.RoleId == value2?.RoleId);
    }
}
