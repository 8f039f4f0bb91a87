/*
 * Which side of an icon its length sets.
 */
namespace RoleSettingApp.Views.Extentions
{
    public enum IconLengthBaseType
    {
        Height,
        Width
    }
}
