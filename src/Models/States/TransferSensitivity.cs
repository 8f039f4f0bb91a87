/*
 * Holds a nullable sensitivity degree. Two instances are equal when their Degree values match,
 * both null included, and any non-TransferSensitivity argument gives false.
 */
using System.Text.Json.Serialization;
using RoleSettingApp.Common;

namespace RoleSettingApp.Models.States;

public class TransferSensitivity : Common.IValueComparable
{
    public int? Degree { get; set; }

    public bool ValueEquals(object? obj)
    {
        TransferSensitivity? value2 = obj as TransferSensitivity;
        if (value2 is null)
        {
            return false;
        }
        return Degree == value2.Degree;
    }
}
