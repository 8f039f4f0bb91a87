/*
 * The prerequisite verification reply.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class GetVerificationValue
{
    [JsonPropertyName("verification")]
    public VerificationValue? Verification { get; set; }
}
