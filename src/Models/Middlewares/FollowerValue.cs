/*
 * The settings of a follower role.
 */
using System.Text.Json.Serialization;

namespace RoleSettingApp.Models.Middlewares;

public class FollowerValue
{
    [JsonPropertyName("followTarget")]
    public string? FollowTarget { get; set; }

    [JsonPropertyName("followTargetOptions")]
    public FollowTargetOptionsValue? FollowTargetOptions { get; set; }

    [JsonPropertyName("zoom")]
    public string? Zoom { get; set; }

    [JsonPropertyName("targetSize")]
    public double? TargetSize { get; set; }

    [JsonPropertyName("composition")]
    public string? Composition { get; set; }

    [JsonPropertyName("faceDirection")]
    public FaceDirectionValue? FaceDirection { get; set; }

    [JsonPropertyName("headVerticalOffset")]
    public int? HeadVerticalOffset { get; set; }

    [JsonPropertyName("trackingSensitivity")]
    public int? TrackingSensitivity { get; set; }

    [JsonPropertyName("targetSizeRange")]
    public RangeValue? TargetSizeRange { get; set; }

    [JsonPropertyName("headHorizontalOffset")]
    public int? HeadHorizontalOffset { get; set; }

    [JsonPropertyName("tallyLockMode")]
    public string? TallyLockMode { get; set; }

    [JsonPropertyName("closeUp")]
    public CloseUpValue? CloseUp { get; set; }
}
