/*
 * Labels a non-nullable tally lock mode, mapping Size, Zoom and Ptz to their full resource
 * strings.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// Tally Lock Mode表示用
    /// </summary>
    public class ObservableTallyLockMode : BindableBase
    {
        /// <summary>
        /// Not nullable, so a new instance holds the enum's default value until Value is set.
        /// </summary>
        private TallyLockMode _value;

        /// <summary>
        /// 値
        /// </summary>
        public TallyLockMode Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        /// <summary>
        /// 表示文字列
        /// </summary>
        public string Display
        {
            get
            {
                // Any value outside the three listed members shows as empty. Display has no
                // notification of its own and is recomputed on each read.
                return Value switch
                {
                    TallyLockMode.Size => Properties.Resources.tallyLockModeSize,
                    TallyLockMode.Zoom => Properties.Resources.tallyLockModeZoom,
                    TallyLockMode.Ptz => Properties.Resources.tallyLockModePtz,
                    _ => string.Empty,
                };
            }
        }
    }
}
