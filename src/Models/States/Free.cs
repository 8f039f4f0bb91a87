/*
 * Holds the free-role settings: a transfer sensitivity and a linked target size range whose JSON
 * is read through LinkedTargetSizeRangeConverter. Two instances are compared by handing each part
 * to Common.Utils.ValueEquals.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

/// <summary>
/// Set free role
/// </summary>
public class Free : Common.IValueComparable
{
    public TransferSensitivity TransferSensitivity { get; set; } = new();

    [JsonConverter(typeof(Converter.LinkedTargetSizeRangeConverter))]
    public Range LinkedTargetSizeRange { get; set; } = new();

  

    /// <summary>
    /// Builds a fresh default on each call, Degree 3 and range -12 to 8, so callers can edit the
    /// result without touching another instance.
    /// </summary>
    public static Free GetDefaultValue()
    {
        return new()
        {
            TransferSensitivity = new()
            {
                Degree = 3
            },
            LinkedTargetSizeRange = new()
            {
                Minimum = -12,
                Maximum = 8
            }
        };
    }

    public bool ValueEquals(object? obj)
    {
        if (obj is not null)
        {
            Free? value2 = obj as Free; 
            if(value2 is not null &&
                Common.Utils.ValueEquals(this.TransferSensitivity, value2.TransferSensitivity) &&
                Common.Utils.ValueEquals(LinkedTargetSizeRange, value2.LinkedTargetSizeRange)
                )
            {
                return true;
            }
        }
        
        return false;
    }
}
