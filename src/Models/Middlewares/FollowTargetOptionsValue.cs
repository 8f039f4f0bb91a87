/*
 * The options of a follower's follow target.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class FollowTargetOptionsValue
{
    [JsonPropertyName("basePoint")]
    public string? BasePoint { get; set; }

    [JsonPropertyName("index")]
    public int? Index { get; set; }

    [JsonPropertyName("excludeMainTarget")]
    public bool? ExcludeMainTarget { get; set; }

    [JsonPropertyName("group")]
    public RoleSettingApp.Models.GroupOptionsValue? Group { get; set; }
}
