/*
 * Shows a head vertical offset as its signed underlying integer value.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Head Vertical Offset表示用
    /// </summary>
    public class ObservableRoleDetailHeadVerticalOffset : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public HeadVerticalOffset? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            if (Value.HasValue)
            {
                // Numbers cast into the enum without a declared member are rejected, so only
                // declared members are printed.
                if (!Enum.IsDefined(typeof(HeadVerticalOffset), Value))
                    return string.Empty;

                // The custom format adds an explicit sign: an underlying 2 prints +2, -1 prints
                // -1, and 0 prints a space followed by 0.
                return $"{((int)(Value.Value)):+#;-#; 0}";
            }

            return string.Empty;
        }
    }
}
