/*
 * Holds the options for choosing a follow target and compares two instances field by field, so an
 * edited copy can be told apart from its starting value. The three nullable scalars are compared
 * directly, with two nulls counting as equal, and Group is handed to Common.Utils.ValueEquals.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

/// <summary>
/// Support Opendetection : follow targert data.
/// </summary>
public class FollowTargetOptions : Common.IValueComparable
{
    
    /// <summary>
    /// Base of the face frame selection range. MainTarget or PreviousTarget
    /// </summary>
    public BasePoint? BasePoint { get; set; }
    /// <summary>
    /// Sequential selection order in subject list.Values range are 0-12
    /// </summary>
    public int? Index { get; set; }
    /// <summary>
    /// Whether this target should be excluded when selecting followers.
    /// </summary>
    public bool? ExcludeMainTarget { get; set; }
    /// <summary>
    /// Group range setting of FollowTarget.
    /// </summary>
    public GroupOptions? Group { get; set; }
    public bool ValueEquals(object? obj)
    {
        if (obj is not null)
        {
            FollowTargetOptions? value2 = obj as FollowTargetOptions; 
            // Any other type, or a null argument, falls through to false.
            if(value2 is not null &&
                BasePoint == value2.BasePoint && 
                Index == value2.Index && 
                ExcludeMainTarget == value2.ExcludeMainTarget &&
                Common.Utils.ValueEquals(Group, value2.Group)
            )
            {
                return true;
            }
        }
        
        return false;
    }
}
