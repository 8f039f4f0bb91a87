/*
 * Whether a follower follows by close-up.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class CloseUpValue
{
    [JsonPropertyName("enabled")]
    public bool? Enabled { get; set; }
}
