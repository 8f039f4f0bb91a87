/*
 * Tracking sensitivity levels, sent as their numbers; Disabled shows nothing.
 */
namespace RoleSettingApp.Models.States;

public enum Sensitivity
{
    Disabled = -1,
    None = 0,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5
}
