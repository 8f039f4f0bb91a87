/*
 * The ids of the prerequisite verification items.
 */
namespace RoleSettingApp.Models.States;

public enum VerificationItemId
{
    Distance = 1,
    Angle = 2
}
