/*
 * Supplies the localized name, unit text and status text for overhead camera check items, both
 * directly on the enum and through the integer id helpers. Only Distance and Angle have names and
 * units, and only Distance changes its unit with the display setting. Status maps Ok, Warn and
 * Failed to their texts, and anything else, including null, gives empty text.
 */
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// 検証項目ID列挙型拡張
    /// </summary>
    public static class VerificationItemIdExtensions
    {
        /// <summary>
        /// Any id other than Distance or Angle gives an empty name.
        /// </summary>
        public static string GetName(this VerificationItemId id) =>
            id switch
            {
                VerificationItemId.Distance => Resources.overheadCameraDistance,
                VerificationItemId.Angle => Resources.overheadCameraConvergenceAngle,
                _ => string.Empty,
            };

        /// <summary>
        /// This overload always gives meters for Distance, whatever the display setting; the
        /// overload taking a display unit switches Distance to inches.
        /// </summary>
        public static string GetUnit(this VerificationItemId id) =>
            id switch
            {
                VerificationItemId.Distance => Resources.unit_meters,
                VerificationItemId.Angle => Resources.unit_degrees,
                _ => string.Empty
            };

        /// <summary>
        /// Only Inch selects the inch unit; any other display unit shows meters, matching the meter
        /// default used when formatting values.
        /// </summary>
        public static string GetUnit(this VerificationItemId id, DisplayUnit displayUnit) =>
            id switch
            {
                VerificationItemId.Distance =>
                    displayUnit == DisplayUnit.Inch
                    ? Resources.unit_inch
                    : Resources.unit_meters,
                VerificationItemId.Angle => Resources.unit_degrees,
                _ => string.Empty
            };

        /// <summary>
        /// ステータスを文字列化
        /// </summary>
        /// <param name="status">ステータス</param>
        /// <returns>文字列</returns>
        public static string GetStatus(this VerificationStatus? status) =>
             status switch
             {
                 VerificationStatus.Ok => Resources.ok,
                 VerificationStatus.Warn => Resources.warn,
                 VerificationStatus.Failed => Resources.failed,
                 _ => string.Empty
             };
    }
}
