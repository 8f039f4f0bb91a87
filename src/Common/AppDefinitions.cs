/*
 * Holds the application's fixed limits as compile-time constants. These cover the API version
 * header name and value, how many role sets and cameras can be configured, and the monitoring grid
 * size. They also cover the slider ranges, tick frequencies and tick values for Free, Follow and
 * Follower role parameters, and the FIX pan, tilt and zoom ranges with their text lengths. The
 * rest are the port range, coordinate ranges, Follow–Follower group limits and composition preset
 * ratios. Because they are const, C# copies the values into each assembly that uses them at
 * compile time, so changing one requires rebuilding those assemblies too.
 */
namespace RoleSettingApp.Common
{
    /// <summary>
    /// Several values relate by arithmetic. MonitoringLayoutRows × MonitoringLayoutColumns = 2 × 3
    /// = 6, which equals MaxDeviceCameraCount and MaxVirtualCameraCount. The target-size sliders
    /// span -12 to 8 with tick frequency 4, giving marks at -12, -8, -4, 0, 4 and 8. The head
    /// offsets span -15 to 15 with frequency 5, giving seven marks. The FIX text lengths fit the
    /// widest value of each range written with two decimals: "-180.00" is 7 characters, "-90.00" is
    /// 6 and "73.00" is 5. RoleFollowRelativeOrder and RoleFollowGroupIndex are separate limits
    /// with upper bounds of 5 and 10.
    /// </summary>
    public class AppDefinitions
    {
        /// <summary>
        /// HTTPヘッダーのAPIバージョン指定用
        /// </summary>
        public const string ApiVersionHeaderName = "API-Version";

        /// <summary>
        /// HTTPヘッダーのAPIバージョン
        /// </summary>
        public const string ApiVersion = "2.0";

        /// <summary>
        /// ロールセットの最大設定数
        /// </summary>
        public const int MaxRoleSetCount = 50;

        /// <summary>
        /// 同時に設定可能なデバイスの最大数
        /// </summary>
        public const int MaxDeviceCameraCount = 6;

        /// <summary>
        /// 同時に設定可能な仮想カメラの最大数
        /// </summary>
        public const int MaxVirtualCameraCount = 6;

        /// <summary>
        /// 映像の行数
        /// </summary>
        public const int MonitoringLayoutRows = 2;

        /// <summary>
        /// 映像の列数
        /// </summary>
        public const int MonitoringLayoutColumns = 3;

        /// <summary>
        /// Freeの追従の感度/度数は5段階
        /// </summary>
        public const int RoleFreeTransferSensitivityDegreeOptionsNum = 5;

        /// <summary>
        /// Freeの追従ターゲットサイズ下限の最大値
        /// </summary>
        public const double RoleFreeLinkedTargetSizeRangeMaxValue = 8.0;

        /// <summary>
        /// Freeの追従ターゲットサイズ下限の最小値
        /// </summary>
        public const double RoleFreeLinkedTargetSizeRangeMinValue = -12.0;

        /// <summary>
        /// Freeの追従ターゲットサイズ下限のTickFrequency
        /// </summary>
        public const double RoleFreeLinkedTargetSizeRangeTickFrequency = 4;

        /// <summary>
        /// Freeの追従ターゲットサイズ下限のTickValue
        /// </summary>
        public const double RoleFreeLinkedTargetSizeRangeTickValue = 1;

        /// <summary>
        /// Follow－FollowerのグループID設定最大値制限
        /// </summary>
        public const int RoleFollowRelativeOrderMaxValue = 5;

        /// <summary>
        /// Follow－FollowerのグループID設定最小値制限
        /// </summary>
        public const int RoleFollowRelativeOrderMinValue = 1;

        /// <summary>
        /// Followの感度の最大値
        /// </summary>
        public const double RoleFollowFaceDirectionSensitivityMaxValue = 3;

        /// <summary>
        /// Followの感度の最小値
        /// </summary>
        public const double RoleFollowFaceDirectionSensitivityMinValue = 1;

        /// <summary>
        /// Followの感度のTickFrequency
        /// </summary>
        public const double RoleFollowFaceDirectionSensitivityTickFrequency = 1;

        /// <summary>
        /// Followの感度のTickValue
        /// </summary>
        public const double RoleFollowFaceDirectionSensitivityTicksValue = 1;

        /// <summary>
        /// Followの強度の最大値
        /// </summary>
        public const double RoleFollowFaceDirectionStrengthMaxValue = 3;

        /// <summary>
        /// Followの強度の最小値
        /// </summary>
        public const double RoleFollowFaceDirectionStrengthMinValue = 1;

        /// <summary>
        /// Followの強度のTickFrequency
        /// </summary>
        public const double RoleFollowFaceDirectionStrengthTickFrequency = 1;

        /// <summary>
        /// Followの強度のTickValue
        /// </summary>
        public const double RoleFollowFaceDirectionStrengthTicksValue = 1;

        /// <summary>
        /// Followの追従の感度の最大値
        /// </summary>
        public const double RoleFollowHeadHorizontalOffsetMaxValue = 15;

        /// <summary>
        /// Followの追従の感度の最小値
        /// </summary>
        public const double RoleFollowHeadHorizontalOffsetMinValue = -15;

        /// <summary>
        /// Followの追従の感度のTickFrequency
        /// </summary>
        public const double RoleFollowHeadHorizontalOffsetTickFrequency = 5;

        /// <summary>
        /// Followの追従の感度のTickValue
        /// </summary>
        public const double RoleFollowHeadHorizontalOffsetTicksValue = 1;

        /// <summary>
        /// Followerの追従ターゲットサイズ下限の最大値
        /// </summary>
        public const double RoleFollowerTargetSizeRangeMaxValue = 8.0;

        /// <summary>
        /// Followerの追従ターゲットサイズ下限の最小値
        /// </summary>
        public const double RoleFollowerTargetSizeRangeMinValue = -12.0;

        /// <summary>
        /// Followerの追従ターゲットサイズ下限のTickFrequency
        /// </summary>
        public const double RoleFollowerTargetSizeRangeTickFrequency = 4;

        /// <summary>
        /// Followerの追従ターゲットサイズ下限のTickValue
        /// </summary>
        public const double RoleFollowerTargetSizeRangeTickValue = 1;

        // Followerの追従サイズの最大値
        public const double RoleFollowerTargetSizeMaxValue = 8.0;

        // Followerの追従サイズの最小値
        public const double RoleFollowerTargetSizeMinValue = -12.0;

        // Followerの近接追従ONで使用する追従サイズの最大値
        public const double RoleFollowerCloseUpFollowingONTargetSizeMaxValue = 16.0;

        // Followerの近接追従ONで使用する追従サイズの最小値
        public const double RoleFollowerCloseUpFollowingONTargetSizeMinValue = 4.0;

        /// <summary>
        /// Followerの追従サイズのTickFrequency
        /// </summary>
        public const double RoleFollowerTargetSizeTickFrequency = 4;

        /// <summary>
        /// Followerの追従サイズのTickValue
        /// </summary>
        public const double RoleFollowerTargetSizeTickValue = 1;

        /// <summary>
        /// Followerの向きの追従縦オフセットの最大値
        /// </summary>
        public const double RoleFollowerHeadVerticalOffsetMaxValue = 15;

        /// <summary>
        /// Followerの向きの追従縦オフセットの最小値
        /// </summary>
        public const double RoleFollowerHeadVerticalOffsetMinValue = -15;

        /// <summary>
        /// Followerの向きの追従縦オフセットのTickFrequency
        /// </summary>
        public const double RoleFollowerHeadVerticalOffsetTickFrequency = 5;

        /// <summary>
        /// Followerの向きの追従縦オフセットのTickValue
        /// </summary>
        public const double RoleFollowerHeadVerticalOffsetTickValue = 1;

        // FIXのPANの最小値
        public const double RoleFixPanMinValue = -180.0;

        // FIXのPANの最大値
        public const double RoleFixPanMaxValue = 180.0;

        // FIXのTiltの最小値
        public const double RoleFixTiltMinValue = -90.0;

        // FIXのTiltの最大値
        public const double RoleFixTiltMaxValue = 90.0;

        // FIXのZoomの最小値
        public const double RoleFixZoomMinValue = 3.4;

        // FIXのZoomの最大値
        public const double RoleFixZoomMaxValue = 73.0;

        // FIXのPAN UI表示文字数の最大値
        public const int RoleFixPanTextMaxLength = 7;

        // FIXのTilt UI表示文字数の最大値
        public const int RoleFixTiltTextMaxLength = 6;

        // FIXのZoom UI表示文字数の最大値
        public const int RoleFixZoomTextMaxLength = 5;


        /// <summary>
        /// HTTPポート
        /// </summary>
        public const uint HttpPort = 80;

        /// <summary>
        /// 0-1023のポート番号は使用できないためポート設定用の最大最小
        /// </summary>
        public const uint PortRangeMin = 1024;
        /// <summary>
        /// Together with PortRangeMin, this bounds ports to 1024 through 65535. 65535 is the
        /// largest value a 16-bit TCP or UDP port number can hold, and uint keeps these constants
        /// non-negative. The coordinate limits below are symmetric at ±5000 for X and Y, while Z
        /// runs only from 0 to 5000. The composition ratios are fractional, lying between 0.2 and
        /// 2.8 overall.
        /// </summary>
        public const uint PortRangeMax = 65535;

        // Xの座標の最小値
        public const double XCoordinateMin = -5000;

        // Xの座標の最大値
        public const double XCoordinateMax = 5000;

        // Yの座標の最小値
        public const double YCoordinateMin = -5000;

        // Yの座標の最大値
        public const double YCoordinateMax = 5000;

        // Zの座標の最小値
        public const double ZCoordinateMin = 0;

        // Zの座標の最大値
        public const double ZCoordinateMax = 5000;

        /// <summary>
        /// Follow - FollowerのグループIDの最小値
        /// </summary>
        public const int RoleFollowGroupIndexMinValue = 1;

        /// <summary>
        /// Follow - FollowerのグループIDの最大値
        /// </summary>
        public const int RoleFollowGroupIndexMaxValue = 10;

        // 構図プリセットパラメーターの追従サイズの最大値
        public const double CompositionTargetSizeRatioMax = 2.8;

        // 構図プリセットパラメーターの追従サイズの最小値
        public const double CompositionTargetSizeRatioMin = 0.7;

        // 構図プリセットパラメーターの追従高さの最大値
        public const double CompositionHeadVerticalOffsetRatioMax = 0.35;

        // 構図プリセットパラメーターの追従高さの最小値
        public const double CompositionHeadVerticalOffsetRatioMin = 0.2;

        // 構図プリセットパラメーターの追従横位置の最大値
        public const double CompositionHeadHorizontalOffsetRatioMax = 0.8;

        // 構図プリセットパラメーターの追従横位置の最小値
        public const double CompositionHeadHorizontalOffsetRatioMin = 0.2;

    }
}
