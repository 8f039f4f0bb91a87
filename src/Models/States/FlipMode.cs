/*
 * The calibration's flip mode.
 */
namespace RoleSettingApp.Models.States;

public enum FlipMode
{
    Auto,
    Invert
}
