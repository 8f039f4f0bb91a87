/*
 * A settings write that sets the tally lock mode alone.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class McoSettingsTallyLockModeValue
{
    [JsonPropertyName("tallyLockMode")]
    public string TallyLockMode { get; set; } = "";
}
