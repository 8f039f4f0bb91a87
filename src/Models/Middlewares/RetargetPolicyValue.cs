/*
 * The EdgeBox retarget policy switches.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RetargetPolicyValue
{
    [JsonPropertyName("subjectOrderChange")]
    public bool? SubjectOrderChange { get; set; }

    [JsonPropertyName("stageEntry")]
    public bool? StageEntry { get; set; }
}
