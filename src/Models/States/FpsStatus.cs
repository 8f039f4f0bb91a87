/*
 * Whether the analysis frame rate is stable.
 */
namespace RoleSettingApp.Models.States;

public enum FpsStatus
{
    Stable,
    Unstable
}
