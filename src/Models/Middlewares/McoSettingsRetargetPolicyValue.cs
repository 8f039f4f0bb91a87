/*
 * A settings write that sets the retarget policy alone.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class McoSettingsRetargetPolicyValue
{
    [JsonPropertyName("retargetPolicy")]
    public RetargetPolicyValue RetargetPolicy { get; set; } = new();
}
