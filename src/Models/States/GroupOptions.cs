/*
 * Describes a group range as a type plus start and end points, and both points start as new
 * GroupPoint instances. ValueEquals matches Type directly and hands each point to
 * Common.Utils.ValueEquals, returning false for null or any other type.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

/// <summary>
/// Support Opendetection: Group range data.
/// </summary>
public class GroupOptions : Common.IValueComparable
{   
    /// <summary>
    /// Group Form Setting type 
    /// </summary>
    public GroupType Type { get; set; } = GroupType.Range;
    /// <summary>
    /// Start point of group range
    /// </summary>
    public GroupPoint StartPoint { get; set; } = new();
    /// <summary>
    /// End point of group range
    /// </summary>
    public GroupPoint EndPoint { get; set; } = new();

    public bool ValueEquals(object? obj)
    {
        if (obj is not null)
        {
            GroupOptions? value2 = obj as GroupOptions; 
            if( value2 is not null &&
                Type == value2.Type &&
                Common.Utils.ValueEquals(StartPoint, value2.StartPoint) &&
                Common.Utils.ValueEquals(EndPoint, value2.EndPoint)
                )
            {
                return true;
            }
        }
        
        return false;
    }
}
