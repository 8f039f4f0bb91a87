/*
 * Holds system-wide settings: the tally lock mode, the retarget policy and a TallyLock value that
 * JSON serialization skips.
 */
using System.Text.Json.Serialization;
using RoleSettingApp.Models.Middlewares;

namespace RoleSettingApp.Models.States;

public class McoSettings
{
    public TallyLockMode TallyLockMode { get; set; } = SystemTallyLockModeDefaults.DefaultValue;
    public RetargetPolicy RetargetPolicy { get; set; } = new RetargetPolicy();

    [JsonIgnore]
    public OnOff TallyLock { get; set; }

    // Added specifically (for comparing SettingsState Main system only).
    internal bool DiffSetting(McoSettings mcoSettings,McoSettings settings)
    {
        // The same reference, both null included, means no difference; exactly one null means a
        // difference; otherwise only TallyLockMode is compared.
        if(mcoSettings == settings)
        {
            return false;
        }
        if(mcoSettings == null || settings == null)
        {
            return true;
        }
        return mcoSettings.TallyLockMode != settings.TallyLockMode;
    }
}
