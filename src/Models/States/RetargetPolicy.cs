/*
 * Holds two retarget switches and reports whether another policy differs in either of them.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

public class RetargetPolicy
{
    public bool StageEntry { get; set; } = true;
    public bool SubjectOrderChange { get; set; }

    public bool DiffSetting(RetargetPolicy current,RetargetPolicy other)
    {
        // A null other counts as changed; current is read without a check, so it must not be null.
        if(other == null){
            return true;
        }
        if(current.SubjectOrderChange != other.SubjectOrderChange || current.StageEntry != other.StageEntry)
        {
            return true;
        }
        return false;
    }
}
