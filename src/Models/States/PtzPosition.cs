/*
 * Holds an optional pan, tilt and zoom position. GetDefaultValue returns a new instance on each
 * call with pan 0, tilt 0 and zoom 7300, and ValueEquals needs all three values to match, with two
 * nulls counting as equal.
 */
namespace RoleSettingApp.Models.States;

public class PtzPosition : Common.IValueComparable
{
    public int? Pan { get; set; }
    public int? Tilt { get; set; }
    public int? Zoom { get; set; }

    public static PtzPosition GetDefaultValue()
    {
        return new()
        {
            Pan = 0,
            Tilt = 0,
            Zoom = 7300
        };
    }
    public bool ValueEquals(object? obj)
    {
        PtzPosition? value2 = obj as PtzPosition;
        if (value2 is not null && Pan == value2.Pan && Tilt == value2.Tilt && Zoom == value2.Zoom)
        {
            return true;
        }
        return false;
    }
}
