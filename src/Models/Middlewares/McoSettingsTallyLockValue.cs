/*
 * A settings write that sets tally lock alone.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class McoSettingsTallyLockValue
{
    [JsonPropertyName("tallyLock")]
    public string TallyLock { get; set; } = "";
}
