/*
 * Labels a role's tally lock mode, where a null value means the role uses the system-wide default.
 * The constructor captures the system mode once. Display then chooses between the text for the
 * role's explicit mode and a default-prefixed text for the system mode.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール表示用
    /// </summary>
    public class ObservableRoleTallyLockMode : BindableBase
    {
        private TallyLockMode? _value;
        /// <summary>
        /// Readonly and set only in the constructor, so the default shown for a null Value never
        /// changes during the instance's life.
        /// </summary>
        private readonly TallyLockMode _systemTallyLockMode;

        /// <summary>
        /// ロール表示用
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="systemTallyLockMode">システム設定のTally Lock Mode初期値</param>
        public ObservableRoleTallyLockMode(TallyLockMode? value, TallyLockMode systemTallyLockMode)
        {
            Value = value;
            _systemTallyLockMode = systemTallyLockMode;
        }

        /// <summary>
        /// 値
        /// </summary>
        public TallyLockMode? Value
        {
            get => _value;
            // SetProperty raises a notification for Value only; Display is recomputed on every
            // read.
            set => SetProperty(ref _value, value);
        }

        /// <summary>
        /// 表示文字列
        /// </summary>
        public string Display
        {
            get
            {
                // For example, a null Value with a Zoom system mode gives the
                // tallyLockModeDefaultZoom text, while an explicit Zoom gives tallyLockModeZoom.
                // An unlisted value in either position gives empty text.
                return Value switch
                {
                    TallyLockMode.Size => Resources.tallyLockModeSize,
                    TallyLockMode.Zoom => Resources.tallyLockModeZoom,
                    TallyLockMode.Ptz => Resources.tallyLockModePtz,
                    null => _systemTallyLockMode switch
                    {
                        TallyLockMode.Size => Resources.tallyLockModeDefaultSize,
                        TallyLockMode.Zoom => Resources.tallyLockModeDefaultZoom,
                        TallyLockMode.Ptz => Resources.tallyLockModeDefaultPtz,
                        _ => string.Empty,
                    },
                    _ => string.Empty,
                };
            }
        }
    }
}
