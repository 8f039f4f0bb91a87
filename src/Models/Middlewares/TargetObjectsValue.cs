/*
 * The objects the cameras follow.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class TargetObjectsValue
{
    [JsonPropertyName("targetObjects")]
    public List<TargetObject>? TargetObjects { get; set; }
}
