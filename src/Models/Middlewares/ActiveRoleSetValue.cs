/*
 * The id of the active role set.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class ActiveRoleSetValue
{
    [JsonPropertyName("id")]
    public int Id { get; set; }
}
