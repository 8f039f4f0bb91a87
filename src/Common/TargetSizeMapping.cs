/*
 * Checks whether a value lies in the range 24 to 38 inclusive, and maps values linearly with 2 ×
 * value − 60.
 */
namespace RoleSettingApp.Common
{
    public class TargetSizeMapping
    {
        /// <summary>
        /// FOLLOWER設定時、「ターゲットサイズ」の値が範囲外であるかを確認する
        /// </summary>
        public static bool RangeCheckMapping(int value)
        {
            return value >= 24 && value <= 38;
        }

        /// <summary>
        /// 帳票（css）への転記用の計算
        /// </summary>
        public static int TargetSizeToInt(int value)
        {
            // Example: 24 maps to -12, 30 to 0, and 38 to 16.
            return 2 * value - 60;
        }
    }
}
