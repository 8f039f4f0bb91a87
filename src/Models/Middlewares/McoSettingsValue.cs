/*
 * The EdgeBox settings: tally lock, tally lock mode and retarget policy.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class McoSettingsValue
{
    [JsonPropertyName("tallyLock")]
    public string? TallyLock { get; set; }

    [JsonPropertyName("tallyLockMode")]
    public string? TallyLockMode { get; set; }

    [JsonPropertyName("retargetPolicy")]
    public RetargetPolicyValue? RetargetPolicy { get; set; }
}
