/*
 * The composition while the target faces the camera.
 */
namespace RoleSettingApp.Models.States;

public enum FrontComposition
{
    None,
    Keep,
    Center
}
