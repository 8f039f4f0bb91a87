/*
 * The pose devices reply.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class GetPosesValue
{
    [JsonPropertyName("poses")]
    public List<GetPoseValue>? Poses { get; set; }
}
