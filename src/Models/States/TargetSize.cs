/*
 * Target size steps in the range TargetSizeMapping accepts (24 to 38).
 */
namespace RoleSettingApp.Models.States;

public enum TargetSize
{
    Size1 = 32,
    Size2 = 30,
    Size3 = 28,
    Size4 = 26,
    Size5 = 24
}
