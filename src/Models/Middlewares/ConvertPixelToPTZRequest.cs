/*
 * Data-contract types for a pixel-to-pan/tilt conversion request and its output for each pixel;
 * the DataMember names set the wire field names. Every field is a string that defaults to empty,
 * and Pixels is a string-keyed dictionary of inputs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RoleSettingApp.Models.Middlewares
{
    [DataContract]
    public class ConvertPixelToPTZRequest
    {
        [DataMember(Name = "target")]
        public string Target { get; set; } = string.Empty;
        [DataMember(Name = "size")]
        public string Size { get; set; } = string.Empty;
        [DataMember(Name = "pixels")]
        public Dictionary<string, PixelInput> Pixels { get; set; } = [];
    }

    [DataContract]
    public class PixelInput
    {
        [DataMember(Name = "x_src")]
        public string XSource { get; set; } = string.Empty;
        [DataMember(Name = "y_src")]
        public string YSource { get; set; } = string.Empty;
        [DataMember(Name = "pan_base")]
        public string PanBase { get; set; } = string.Empty;
        [DataMember(Name = "tilt_base")]
        public string TiltBase { get; set; } = string.Empty;
        [DataMember(Name = "zoom_base")]
        public string ZoomBase { get; set; } = string.Empty;
    }

    /// <summary>
    /// Extends the input, so each output entry carries the source fields plus its destination pan
    /// and tilt and an error code.
    /// </summary>
    [DataContract]
    public class PixelOutput : PixelInput
    {
        [DataMember(Name = "pan_dst")]
        public string PanDestination { get; set; } = string.Empty;
        [DataMember(Name = "tilt_dst")]
        public string TiltDistination { get; set; } = string.Empty;
        [DataMember(Name = "error")]
        public string ErrorCode { get; set; } = string.Empty;
    }
}
