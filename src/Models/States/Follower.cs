/*
 * Defines follow settings for a camera: what to follow, zoom and target size, composition, face
 * direction, offsets, sensitivity, tally lock and close-up. FaceDirection and Follower each supply
 * default factories and a field-by-field ValueEquals, with Follower handing nested settings to
 * RoleSettingApp.Common.Utils.ValueEquals. TargetSizeToIntConverter lets TargetSize be read from
 * JSON as a number or text and always writes a number.
 */
using System;
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.States
{
    public class FaceDirection : RoleSettingApp.Common.IValueComparable
    {
        public int? Sensitivity { get; set; }

        public int? Strength { get; set; }

        public FrontComposition FrontComposition { get; set; }

        /// <summary>
        /// Returns a new instance each call with sensitivity 2, strength 2 and Keep composition, so
        /// callers may change it freely.
        /// </summary>
        public static RoleSettingApp.Models.States.FaceDirection GetDefaultValue()
        {
            return new RoleSettingApp.Models.States.FaceDirection
            {
                Sensitivity = 2,
                Strength = 2,
                FrontComposition = FrontComposition.Keep
            };
        }

        /// <summary>
        /// False for null or another type; the nullable values match only when both are null or
        /// both hold the same number.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            if (obj is not null)
            {
                if (obj is RoleSettingApp.Models.States.FaceDirection instance)
                {
                    return Sensitivity == instance.Sensitivity
                        && Strength == instance.Strength
                        && FrontComposition == instance.FrontComposition;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Converts TargetSize JSON into an int; applied through the attribute on Follower.TargetSize.
    /// </summary>
    public class TargetSizeToIntConverter : System.Text.Json.Serialization.JsonConverter<int>
    {
        public override int Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            // A number token is returned as is when it fits in an int; a fractional or
            // out-of-range number falls through to the exception at the end.
            if (reader.TokenType == System.Text.Json.JsonTokenType.Number
                && reader.TryGetInt32(out var n))
            {
                return n;
            }

            if (reader.TokenType == System.Text.Json.JsonTokenType.String)
            {
                string? s = reader.GetString() ?? "";
                // Null, empty or whitespace-only text is rejected with a JsonException.
                if (string.IsNullOrWhiteSpace(s))
                {
                    throw new System.Text.Json.JsonException("TargetSize is empty.");
                }

                // A TargetSize member name, matched without regard to case, is turned into its int
                // through TargetSizeMapping.TargetSizeToInt rather than cast directly.
                if (!int.TryParse(s, out _)
                    && Enum.TryParse<RoleSettingApp.Models.States.TargetSize>(s, ignoreCase: true, out var ts))
                {
                    return RoleSettingApp.Common.TargetSizeMapping.TargetSizeToInt((int)ts);
                }

                // Last fallback for string input, tried only after the enum parse fails.
                if (int.TryParse(s, out var parsed))
                {
                    return parsed;
                }
            }

            // Any other token, or text that matches none of the string rules, ends here.
            throw new System.Text.Json.JsonException($"Cannot convert token '{reader.TokenType}' to TargetSize int.");
        }
        /// <summary>
        /// Always writes a plain number, so a value read from a member name comes back out as its
        /// mapped int.
        /// </summary>
        public override void Write(System.Text.Json.Utf8JsonWriter writer, int value, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }

    /// <summary>
    /// Follow settings for one camera, compared value by value.
    /// </summary>
    public class Follower : RoleSettingApp.Common.IValueComparable
    {
        public FollowTarget FollowTarget { get; set; }

        public FollowTargetOptions FollowTargetOptions { get; set; }

        public ZoomKind Zoom { get; set; }

        [JsonConverter(typeof(RoleSettingApp.Models.States.TargetSizeToIntConverter))]
        public int TargetSize { get; set; }

        /// <summary>
        /// Has its own converter, LinkedTargetSizeRangeConverter, and starts as a new Range rather
        /// than null.
        /// </summary>
        [JsonConverter(typeof(RoleSettingApp.Models.States.Converter.LinkedTargetSizeRangeConverter))]
        public RoleSettingApp.Models.States.Range TargetSizeRange { get; set; } = new();

        public FollowerComposition Composition { get; set; }

        /// <summary>
        /// No initializer, so a Follower built with new starts with FaceDirection null;
        /// GetDefaultValue fills it.
        /// </summary>
        public RoleSettingApp.Models.States.FaceDirection FaceDirection { get; set; }

        public int HeadHorizontalOffset { get; set; }

        public RoleSettingApp.Models.States.Sensitivity TrackingSensitivity { get; set; }

        public RoleSettingApp.Models.States.HeadVerticalOffset HeadVerticalOffset { get; set; }

        public RoleSettingApp.Models.States.TallyLockMode? TallyLockMode { get; set; }

        public RoleSettingApp.Models.States.CloseUp CloseUp { get; set; } = new RoleSettingApp.Models.States.CloseUp();

        /// <summary>
        /// Builds a complete default: the same face-direction values as
        /// FaceDirection.GetDefaultValue, target size 0, level-3 sensitivity, zero vertical offset,
        /// no tally lock and a TargetSizeRange of -12 to 8. Every nested object is built new, so
        /// defaults from separate calls share no state.
        /// </summary>
        public static RoleSettingApp.Models.States.Follower GetDefaultValue()
        {
            return new RoleSettingApp.Models.States.Follower
            {
                FollowTarget = FollowTarget.Same,
                FollowTargetOptions = GetDefaultValueFollowTargetOptions(),
                Zoom = ZoomKind.Size,
                TargetSize = 0,
                Composition = FollowerComposition.Manual,
                FaceDirection = new RoleSettingApp.Models.States.FaceDirection
                {
                    Sensitivity = 2,
                    Strength = 2,
                    FrontComposition = FrontComposition.Keep
                },
                HeadHorizontalOffset = 0,
                TrackingSensitivity = Sensitivity.Level3,
                TargetSizeRange = new RoleSettingApp.Models.States.Range
                {
                    Minimum = -12,
                    Maximum = 8,
                },
                HeadVerticalOffset = RoleSettingApp.Models.States.HeadVerticalOffset.Offset_Zero,
                TallyLockMode = null,
                CloseUp = GetDefaultValueCloseUp()
            };
        }

        /// <summary>
        /// Default follow-target options: base point at the stage-left end, index 1, main target
        /// excluded.
        /// </summary>
        public static RoleSettingApp.Models.States.FollowTargetOptions GetDefaultValueFollowTargetOptions()
        {
            return new RoleSettingApp.Models.States.FollowTargetOptions
            {
                BasePoint = BasePoint.StageLeftEnd,
                Index = 1,
                ExcludeMainTarget = true
            };
        }

        public static RoleSettingApp.Models.States.CloseUp GetDefaultValueCloseUp()
        {
            return new RoleSettingApp.Models.States.CloseUp
            {
                Enabled = false
            };
        }

        /// <summary>
        /// Group options starting at the stage-right end and ending at the stage-left end; each
        /// call builds new point objects.
        /// </summary>
        public static RoleSettingApp.Models.States.GroupOptions GetDefaultValueGroupOptions()
        {
            return new RoleSettingApp.Models.States.GroupOptions
            {
                StartPoint = new RoleSettingApp.Models.States.GroupPoint
                {
                    Base = GroupBasePoint.StageRightEnd
                },
                EndPoint = new RoleSettingApp.Models.States.GroupPoint
                {
                    Base = GroupBasePoint.StageLeftEnd
                }
            };
        }

        /// <summary>
        /// False for null or another type. Enums and ints are compared with ==, while
        /// FollowTargetOptions, FaceDirection, TargetSizeRange and CloseUp go to
        /// RoleSettingApp.Common.Utils.ValueEquals; TallyLockMode is nullable, so two nulls match.
        /// </summary>
        public bool ValueEquals(object obj)
        {
            if (obj is not null)
            {
                if (obj is RoleSettingApp.Models.States.Follower instance)
                {
                    return FollowTarget == instance.FollowTarget
                        && RoleSettingApp.Common.Utils.ValueEquals(FollowTargetOptions, instance.FollowTargetOptions)
                        && Zoom == instance.Zoom
                        && TargetSize == instance.TargetSize
                        && Composition == instance.Composition
                        && RoleSettingApp.Common.Utils.ValueEquals(FaceDirection, instance.FaceDirection)
                        && HeadHorizontalOffset == instance.HeadHorizontalOffset
                        && HeadVerticalOffset == instance.HeadVerticalOffset
                        && TrackingSensitivity == instance.TrackingSensitivity
                        && RoleSettingApp.Common.Utils.ValueEquals(TargetSizeRange, instance.TargetSizeRange)
                        && TallyLockMode == instance.TallyLockMode
                        && RoleSettingApp.Common.Utils.ValueEquals(CloseUp, instance.CloseUp);
                }
            }
            return false;
        }
    }
}
