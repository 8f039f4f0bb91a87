/*
 * Maps a numeric slider value to a TargetSize enum member by splitting the min–max range into as
 * many equal segments as the enum has members. It also clamps a double into an int range.
 */
using System;
using System.Linq;

using RoleSettingApp.Models.States;

namespace RoleSettingApp.Common
{
    public static class TargetSizeIconMapper
    {
        /// <summary>
        /// The target size range of a follower, and of a follower following by close-up.
        /// </summary>
        public const double MinThreshold = AppDefinitions.RoleFollowerTargetSizeMinValue;
        public const double MaxThreshold = AppDefinitions.RoleFollowerTargetSizeMaxValue;
        public const double MinThresholdForCloseUp = AppDefinitions.RoleFollowerCloseUpFollowingONTargetSizeMinValue;
        public const double MaxThresholdForCloseUp = AppDefinitions.RoleFollowerCloseUpFollowingONTargetSizeMaxValue;

        /// <summary>
        /// Maps a value of the follower's target size range.
        /// </summary>
        public static TargetSize MapIntToTargetSizeEnum(int value) => MapIntToTargetSizeEnum(value, MinThreshold, MaxThreshold);

        public static TargetSize MapIntToTargetSizeEnum(int value, double minValue, double maxValue)
        {
            // これまでのルール同様Enumで定義されている値が大き方から小さい方の順にソートしてある前提。
            TargetSize[] sortedTargetSize = Enum.GetValues(typeof(TargetSize))
                                                .Cast<TargetSize>()
                                                .OrderByDescending(t => (int)t)
                                                .ToArray();
            int targetSizeLength = sortedTargetSize.Length;

            // ターゲットサイズの数に応じてsegmentSizeを計算する。
            double segmentSize = (maxValue - minValue) / targetSizeLength;

            // valueの値に応じてTargetSizeのindexを返却する。
            int index = (int)((value - minValue) / segmentSize);

            // もし境界値に一致してた面倒なので、万が一にでも範囲外に行かないように制限する。
            index = Math.Max(0, Math.Min(targetSizeLength - 1, index));

            // Index 0 picks the member with the smallest underlying value. Example: with five
            // members, min -12 and max 8, each segment is 4 wide, so value 0 gives index 3 and
            // picks the second-largest member.
            return sortedTargetSize[targetSizeLength - 1 - index];
        }

        /// <summary>
        /// Validate and constrain a double value to integer range.
        /// </summary>
        /// <param name="value">Value to validate.</param>
        /// <param name="minValue">Minimum allowed value.</param>
        /// <param name="maxValue">Maximum allowed value.</param>
        /// <returns>Validated integer value within range.</returns>
        public static int ValidateAndRoundToInt(double value, double minValue, double maxValue)
        {
            // The cast truncates toward zero rather than rounding, so 3.9 becomes 3 and -2.7
            // becomes -2. The bounds are truncated the same way before clamping.
            return Math.Clamp((int)value, (int)minValue, (int)maxValue);
        }
    }
}
