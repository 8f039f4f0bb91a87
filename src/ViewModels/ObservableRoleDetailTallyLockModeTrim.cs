/*
 * Gives a short tally lock mode label for compact display. Size uses a trimmed resource, while Ptz
 * and Zoom use the plain ptz and zoom strings.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Tally Lock Mode表示用
    /// </summary>
    public class ObservableRoleDetailTallyLockModeTrim : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public TallyLockMode? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Unlike the other detail labels, null and unlisted values do not give empty text;
            // they fall back to the tallyLockModeDefault resource.
            return Value switch
            {
                TallyLockMode.Size => Resources.tallyLockModeSizeTrim,
                TallyLockMode.Ptz => Resources.ptz,
                TallyLockMode.Zoom => Resources.zoom,
                _ => Resources.tallyLockModeDefault,
            };
        }
    }
}
