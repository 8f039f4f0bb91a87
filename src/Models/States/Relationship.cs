/*
 * Links a virtual camera id to a role id; two relationships are equal only when both ids match.
 */
namespace RoleSettingApp.Models.States;

public class Relationship : Common.IValueComparable
{
    public int VirtualCameraId { get; set; }
    public int RoleId { get; set; }
    public bool ValueEquals(object? obj)
    {
        Relationship? value2 = obj as Relationship;
        if (value2 is not null && value2.VirtualCameraId == VirtualCameraId && value2.RoleId == RoleId)
        {
            return true;
        }
        return false;
    }
}
