/*
 * The role sets of the EdgeBox.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RoleSetValue
{
    [JsonPropertyName("roleSets")]
    public List<RoleSets> RoleSets { get; set; } = [];
}
