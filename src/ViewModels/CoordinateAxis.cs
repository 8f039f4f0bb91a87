/*
 * The axes of a camera position.
 */
namespace RoleSettingApp.ViewModels;

public enum CoordinateAxis
{
    X,
    Y,
    Z
}
