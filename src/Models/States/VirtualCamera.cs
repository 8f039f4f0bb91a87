/*
 * Describes a virtual camera by id and name, and exposes 32 as MaxCameraNameLength. The copy
 * constructor throws ArgumentNullException on null, and ValueEquals needs the same type, the same
 * id and the exact name, with two null names counting as equal.
 */
namespace RoleSettingApp.Models.States;

public class VirtualCamera : Common.IValueComparable
{
    public static readonly int MaxCameraNameLength = 32;
    public int Id { get; set; }
    public string? CameraName { get; set; }

    public VirtualCamera()
    {
    }

    public VirtualCamera(VirtualCamera? value)
    {
        if (value is null)
        {
            throw new System.ArgumentNullException();
        }
        else
        {
            Id = value.Id;
            CameraName = value.CameraName;
        }
    }
    public bool ValueEquals(object? obj)
    {
        VirtualCamera? value2 = obj as VirtualCamera; 
        return value2 is not null && Id == value2.Id && CameraName == value2.CameraName;
    }
}
