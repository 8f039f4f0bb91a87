/*
 * Helpers of the camera's "-wvhttp-01-" protocol: splitting its "key:=value" text lines, reading
 * the information items the program polls (position, limits, speeds, tally, standby), and the
 * power-on request with its reply.
 */
using RoleSettingApp.Models.States;
using System.Collections.Generic;

namespace RoleSettingApp.Models.Middlewares
{
    public static class WvHttp
    {
        /// <summary>
        /// The separators between key and value in a reply line.
        /// </summary>
        private static readonly string[] _separators = [":=", "=="];

        /// <summary>
        /// Splits a line at its first separator; a line without one is all key and an empty value.
        /// </summary>
        public static KeyValuePair<string, string> LineToPair(string line)
        {
            foreach (var separator in _separators)
            {
                var index = line.IndexOf(separator, StringComparison.Ordinal);
                if (index >= 0)
                {
                    return new KeyValuePair<string, string>(line[..index], line[(index + separator.Length)..]);
                }
            }
            return new KeyValuePair<string, string>(line, string.Empty);
        }

        /// <summary>
        /// Splits a text at the first separator, trimming both parts; without one the value is empty.
        /// </summary>
        public static KeyValuePair<string, string> SplitStringFirstSeparator(string text, string separator)
        {
            var index = text.IndexOf(separator, StringComparison.Ordinal);
            return index < 0
                ? new KeyValuePair<string, string>(text.Trim(), string.Empty)
                : new KeyValuePair<string, string>(text[..index].Trim(), text[(index + separator.Length)..].Trim());
        }

        public static bool TryExtractMacAddress(Dictionary<string, string>? values, out string value) => TryExtract(values, "s.hardware.address", out value);
        public static bool TryExtractStandby(Dictionary<string, string>? values, out string value) => TryExtract(values, "f.standby", out value);
        public static bool TryExtractPan(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.pan", out value);
        public static bool TryExtractMinPan(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.pan.min", out value);
        public static bool TryExtractMaxPan(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.pan.max", out value);
        public static bool TryExtractMaxPanSpeed(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.pan.speed.max", out value);
        public static bool TryExtractTilt(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.tilt", out value);
        public static bool TryExtractMinTilt(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.tilt.min", out value);
        public static bool TryExtractMaxTilt(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.tilt.max", out value);
        public static bool TryExtractMaxTiltSpeed(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.tilt.speed.max", out value);
        public static bool TryExtractZoom(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.zoom", out value);
        public static bool TryExtractMinZoom(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.zoom.min", out value);
        public static bool TryExtractMaxZoom(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.zoom.max", out value);
        public static bool TryExtractMaxZoomSpeed(Dictionary<string, string>? values, out string value) => TryExtract(values, "c.1.zoom.speed.max", out value);
        public static bool TryExtractTallyLamp(Dictionary<string, string>? values, out string value) => TryExtract(values, "f.tally", out value);
        public static bool TryExtractTallyLampMode(Dictionary<string, string>? values, out string value) => TryExtract(values, "f.tally.mode", out value);

        /// <summary>
        /// The standby state is sent as the number of Standby.Status; anything else reads as
        /// unconnected.
        /// </summary>
        public static Standby.Status ConvertStringToStandbyStatus(string value)
        {
            return int.TryParse(value, out var number) && Enum.IsDefined(typeof(Standby.Status), number)
                ? (Standby.Status)number
                : Standby.Status.Unconnected;
        }

        /// <summary>
        /// The tally lamp is lit when the camera says "on".
        /// </summary>
        public static bool ConvertStringToTallyLampState(string value) => value == "on";

        /// <summary>
        /// The tally lamp mode "program" or "preview"; anything else is None.
        /// </summary>
        public static TallyLampState ConvertStringToTallyLampModeState(string value)
        {
            return value switch
            {
                "program" => TallyLampState.Program,
                "preview" => TallyLampState.Preview,
                _ => TallyLampState.None
            };
        }

        /// <summary>
        /// Leaves standby on the given session.
        /// </summary>
        public static CameraProtocol.Query CreatePowerOnQuery(string? session)
        {
            return new CameraProtocol.Query
            {
                Command = "control",
                Parameters = new Dictionary<string, string>
                {
                    { "f.standby", "0" },
                    { "s", session ?? string.Empty }
                }
            };
        }

        /// <summary>
        /// A power-on succeeded when the reply is a success without an error status; devStatus gets
        /// the standby state the reply reports.
        /// </summary>
        public static bool ParseStandbyResponse(HttpCommunication.FetchResult result, string body, ref string devStatus)
        {
            var values = body.Split(["\r", "\n"], StringSplitOptions.RemoveEmptyEntries).Select(LineToPair).Where(p => p.Value != string.Empty).ToDictionary(p => p.Key, p => p.Value);
            if (TryExtractStandby(values, out var standby))
            {
                devStatus = standby;
            }
            return result.IsSuccess && result.GetHeaders("livescope-status").All(s => s == "0");
        }

        private static bool TryExtract(Dictionary<string, string>? values, string key, out string value)
        {
            value = string.Empty;
            return values != null && values.TryGetValue(key, out value!);
        }
    }
}
