/*
 * Holds optional minimum and maximum bounds. Two ranges are equal when both bounds match, nulls
 * included, and any other argument gives false.
 */
namespace RoleSettingApp.Models.States;

public class Range : Common.IValueComparable
{
    public int? Minimum { get; set; }
    public int? Maximum { get; set; }

    public bool ValueEquals(object? obj)
    {
        Range? value2 = obj as Range;
        if (value2 is not null && Minimum == value2.Minimum && Maximum == value2.Maximum)
        {
            return true;
        }
        return false;
    }
}
