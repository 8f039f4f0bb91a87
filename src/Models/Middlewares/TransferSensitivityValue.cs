/*
 * The transfer sensitivity of a free role.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class TransferSensitivityValue
{
    [JsonPropertyName("degree")]
    public int? Degree { get; set; }
}
