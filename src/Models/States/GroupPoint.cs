/*
 * Holds one end of a group range, a base kind and an index, and compares two instances by both
 * values. Base has no initializer, so a new point carries the enum's default value, while Index
 * starts at 1.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;
/// <summary>
/// Support OpenDetection: Group range point data.
/// </summary>
public class GroupPoint : Common.IValueComparable
{
    /// <summary>
    /// faceframe:  FaceFrame number based on face frame rectangle。
    /// perfectshot:  Subject number based on the perfect shortest route。
    /// analysissubjectlist: subjectID。
    /// subjectlist: crrent subject number in subject-list.
    /// </summary>
    public GroupBasePoint Base { get; set; }
    /// <summary>
    /// 0: not select. 1~: Selection object number.
    /// </summary>
    public int Index { get; set; } = 1;
    public bool ValueEquals(object? obj)
    {
        if (obj is not null)
        {
            GroupPoint? value2 = obj as GroupPoint; 
            // A null or non-GroupPoint argument yields false.
            if( value2 is not null &&
                Base == value2.Base &&
                Index == value2.Index
                )
            {
                return true;
            }
        }
        
        return false;
    }
}
