/*
 * Describes a role by id, name, post and optional free, fixed and follower settings, and exposes
 * 31 as MaxNameLength. ValueEquals needs every scalar field to match and hands each optional
 * setting to Common.Utils.ValueEquals, so an edited role can be compared with its starting copy.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States;

public class Role : Common.IValueComparable
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public RolePost Post { get; set; }
    public Free? Free { get; set; }
    public PtzPosition? Fix { get; set; }
    public Follower? Follower { get; set; }
    public static readonly int MaxNameLength = 31;
    public bool ValueEquals(object? obj)
    {
        if (obj is not null)
        {
            Role? value2 = obj as Role; 
            
            if(value2 is not null &&
            Id == value2.Id &&
            Name == value2.Name &&
            Post == value2.Post &&
            Common.Utils.ValueEquals(Free, value2.Free) &&
            Common.Utils.ValueEquals(Fix, value2.Fix) &&
            Common.Utils.ValueEquals(Follower, value2.Follower))
            {
                return true;
            }
        }

        return false;
    }
}
