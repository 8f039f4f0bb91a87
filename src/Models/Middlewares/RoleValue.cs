/*
 * The roles of the EdgeBox.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class RoleValue
{
    [JsonPropertyName("roles")]
    public List<RoleDetailValue> Roles { get; set; } = [];
}
