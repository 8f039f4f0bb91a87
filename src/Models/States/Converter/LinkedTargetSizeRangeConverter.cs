/*
 * Reads a target size range from JSON, checks it, and maps each bound through TargetSizeMapping
 * before storing it; Write serializes the range unchanged.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using RoleSettingApp.Common;

namespace RoleSettingApp.Models.States.Converter;

public class LinkedTargetSizeRangeConverter : JsonConverter<Range>
{
    const int MINTARGETSIZE = -12;
    const int MAXTARGETSIZE = 16; 
    public override Range? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var rangevalue = JsonSerializer.Deserialize<Range>(ref reader, options);
        if (rangevalue is not null) {
            // Missing bounds are checked as 0. Example: Minimum 5 with Maximum 3 fails the order
            // check and throws.
            var minmappingcheck = TargetSizeMapping.RangeCheckMapping(rangevalue.Minimum ?? 0);
            var maxmappingcheck = TargetSizeMapping.RangeCheckMapping(rangevalue.Maximum ?? 0);
            var maxbigmincheck = (rangevalue.Maximum ?? 0) >= (rangevalue.Minimum ?? 0);
            
            if(minmappingcheck && maxmappingcheck && maxbigmincheck){
                rangevalue.Minimum = TargetSizeMapping.TargetSizeToInt(rangevalue.Minimum ?? 0);
                rangevalue.Maximum = TargetSizeMapping.TargetSizeToInt(rangevalue.Maximum ?? 0);
            }
            else{
                // When a mapping check fails, the raw values are kept unmapped as long as both
                // bounds exist, Minimum is at least -12, Maximum is at most 16 and Maximum is not
                // below Minimum; otherwise a JsonException is thrown.
                if(rangevalue.Minimum is null || rangevalue.Maximum is null || rangevalue.Minimum < MINTARGETSIZE || rangevalue.Maximum > MAXTARGETSIZE || !maxbigmincheck){
                    throw new JsonException("Cannot convert token Range Error.");
                }
            }
        }
        // A JSON null yields an empty Range rather than null.
        return rangevalue ?? new Range();
    }

    public override void Write(Utf8JsonWriter writer, Range value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, value, options);
    }
}
