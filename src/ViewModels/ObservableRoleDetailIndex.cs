/*
 * Shows an optional integer index as plain text.
 */
using Prism.Mvvm;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Index表示用
    /// </summary>
    public class ObservableRoleDetailIndex : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public int? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Interpolating a null result yields an empty string, so a missing index shows
            // nothing, while 3 shows as 3.
            return $"{Value?.ToString()}";
        }
    }
}
