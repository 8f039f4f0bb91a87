/*
 * Shows an optional transfer sensitivity as its integer text.
 */
using Prism.Mvvm;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// 転送設定Sensitivity表示用
    /// </summary>
    public class ObservableTransferSensitivity : BindableBase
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
            // There is no enum check or disabled case: any integer, including 0 or a negative, is
            // printed, and null gives empty.
            if (Value.HasValue)
            {
                return $"{Value.Value}";
            }

            return string.Empty;
        }
    }
}
