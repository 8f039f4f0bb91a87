/*
 * Shows a sensitivity setting as its underlying integer value.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Sensitivity表示用
    /// </summary>
    public class ObservableRoleDetailSensitivity : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public Sensitivity? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Null and Disabled both display nothing, so Disabled never appears as a number.
            if (Value is not null and not Sensitivity.Disabled)
            {
                // Numbers cast into the enum without a declared member also show as empty.
                if (!Enum.IsDefined(typeof(Sensitivity), Value))
                    return string.Empty;

                return $"{((int)(Value.Value))}";
            }

            return string.Empty;
        }
    }
}
