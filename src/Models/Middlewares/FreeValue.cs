/*
 * The settings of a free role.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class FreeValue
{
    [JsonPropertyName("transferSensitivity")]
    public TransferSensitivityValue? TransferSensitivity { get; set; }

    [JsonPropertyName("linkedTargetSizeRange")]
    public RangeValue? LinkedTargetSizeRange { get; set; }
}
