/*
 * Whether a detection score is stable; parsed from the wire by name.
 */
namespace RoleSettingApp.Models.States;

public enum DetectionStatus
{
    Stable,
    Unstable
}
