/*
 * The no-track areas.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class NoTrackAreasValue
{
    [JsonPropertyName("noTrackAreas")]
    public List<NoTrackAreaValue>? NoTrackAreas { get; set; }
}
