/*
 * Head vertical offset steps, sent as their numbers.
 */
namespace RoleSettingApp.Models.States;

public enum HeadVerticalOffset
{
    Offset_Minus15 = -15,
    Offset_Minus10 = -10,
    Offset_Minus5 = -5,
    Offset_Zero = 0,
    Offset_Plus5 = 5,
    Offset_Plus10 = 10,
    Offset_Plus15 = 15
}
