/*
 * The get-only property has no initializer, so it always returns default(TallyLockMode).
 */
namespace RoleSettingApp.Models.States;

public static class SystemTallyLockModeDefaults
{
    public static TallyLockMode DefaultValue
    {
        get;
    }

}
