/*
 * A saved camera whose value equality rests on Id alone; AutoControl is neither compared nor
 * written to JSON.
 */
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using System.Text.Json.Serialization;

public class McoCamera : IValueComparable
{

    public int Id { get; set; }

    [JsonIgnore]
    public OnOff AutoControl { get; set; }

    public bool ValueEquals(object obj)
    {
        if (obj is McoCamera mc) {
            return mc.Id == this.Id;
        }

        return false;
    }
}
