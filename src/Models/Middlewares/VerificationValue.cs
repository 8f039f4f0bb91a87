/*
 * The prerequisite verification items.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class VerificationValue
{
    [JsonPropertyName("items")]
    public List<VerificationItemValue>? Items { get; set; }
}
