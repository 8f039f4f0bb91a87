/*
 * A leader role and its follower roles.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RoleGroupValue
{
    [JsonPropertyName("leader")]
    public int Leader { get; set; }

    [JsonPropertyName("follower")]
    public List<int> Follower { get; set; } = [];
}
