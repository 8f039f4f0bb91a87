/*
 * Holds one overhead camera check result for display: its name with unit, the measured result, the
 * status text, the recommended range and a warning flag. BindFrom fills all of these from a
 * VerificationItem, reading the distance unit from the store's current state and falling back to
 * meters if that read throws. The static GetResult and GetRecommended helpers format distances,
 * stored in centimeters, either as meters with two decimals or as whole inches; they also format
 * angles, and any other item id gives empty text. Every property raises change notifications, so
 * calling BindFrom again refreshes a bound view.
 */
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Models.States;
using System.Runtime.CompilerServices;
using RoleSettingApp.ViewModels.Extensions;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// 検証項目表示用クラス
    /// </summary>
    public class ObservableVerificationItem : BindableBase
    {
        /// <summary>
        /// Kept so that BindFrom reads the current display unit each time it runs, not only during
        /// construction.
        /// </summary>
        private readonly IStore<State> _store;

        private int _id;
        private string _name = string.Empty;
        private string _result = string.Empty;
        private string _status = string.Empty;
        private string _recommended = string.Empty;
        private bool _hasWarnIcon;

        public ObservableVerificationItem(VerificationItem src, IStore<State> store, Action<ObservableVerificationItem>? deduplicateAction = null)
        {
            // The store must be assigned before BindFrom runs, because BindFrom reads the display
            // unit from it.
            _store = store;
            BindFrom(src);
        }

        /// <summary>
        /// ID
        /// </summary>
        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// 値
        /// </summary>
        public string Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        /// <summary>
        /// ステータス
        /// </summary>
        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        /// <summary>
        /// 推奨値
        /// </summary>
        public string Recommended
        {
            get => _recommended;
            set => SetProperty(ref _recommended, value);
        }

        /// <summary>
        /// 警告表示
        /// </summary>
        public bool HasWarnIcon
        {
            get => _hasWarnIcon;
            set => SetProperty(ref _hasWarnIcon, value);
        }

        /// <summary>
        /// 検証項目の実測値を文字列化（標準の単位設定、項目により若干の整形がある）
        /// </summary>
        /// <param name="id">検証項目ID</param>
        /// <param name="item">検証項目</param>
        /// <returns>文字列</returns>
        public static string GetResult(VerificationItemId? id, Result? item)
        {
            // Defaults to meters, so callers that pass no unit get the metric formatting.
            return GetResult(id, item, DisplayUnit.Meter);
        }

        /// <summary>
        /// 検証項目の実測値を文字列化（項目により若干の整形がある）
        /// </summary>
        /// <param name="id">検証項目ID</param>
        /// <param name="item">検証項目</param>
        /// <param name="displayUnit">距離単位</param>
        /// <returns>文字列</returns>
        public static string GetResult(VerificationItemId? id, Result? item, DisplayUnit displayUnit)
        {
            // A null id also covers integer ids that are not declared VerificationItemId members,
            // because ToEnum returns null for them.
            if (id == null || item == null)
            {
                return string.Empty;
            }

            // Distance is in centimeters. For inches it is divided by 2.54 and rounded to a whole
            // number, so 254 cm gives 100. For meters it goes through CmToM and is rounded to two
            // places. Angles are rounded to one decimal with midpoints away from zero, so 12.25
            // shows as 12.3. A missing value shows as empty.
            return id switch
            {
                VerificationItemId.Distance =>
                    item.Distance.HasValue
                        ? displayUnit == DisplayUnit.Inch
                            // メートルの単位からインチに戻して四捨五入
                            ? Math.Round(CmToIn(item.Distance.Value), 0, MidpointRounding.AwayFromZero).ToString("F0")
                            : Math.Round(item.Distance.Value.CmToM(), 2, MidpointRounding.AwayFromZero).ToString("F2")
                        : string.Empty,
                VerificationItemId.Angle => item.Angle.HasValue ? Math.Round(item.Angle.Value, 1, MidpointRounding.AwayFromZero).ToString("F1") : string.Empty,
                _ => string.Empty,
            };
        }

        /// <summary>
        ///  検証項目の推奨値を文字列化（標準の単位設定、項目により若干の整形がある）
        /// </summary>
        /// <param name="id">検証項目ID</param>
        /// <param name="item">検証項目</param>
        /// <returns>文字列</returns>
        public static string GetRecommended(VerificationItemId? id, Recommended? item)
        {
            // Defaults to meters, matching the default used by GetResult.
            return GetRecommended(id, item, DisplayUnit.Meter);
        }

        /// <summary>
        /// 検証項目の推奨値を文字列化（項目により若干の整形がある）
        /// </summary>
        /// <param name="id">検証項目ID</param>
        /// <param name="item">検証項目</param>
        /// <param name="displayUnit">距離単位</param>
        /// <returns>文字列</returns>
        public static string GetRecommended(VerificationItemId? id, Recommended? item, DisplayUnit displayUnit)
        {
            // A null id or range gives an empty string, with no separator.
            if (id == null || item == null)
            {
                return string.Empty;
            }

            // Both ends start empty and the separator starts as a dash; each case below fills only
            // what it needs.
            var minimum = string.Empty;
            var maximum = string.Empty;
            var separation = " - ";
            switch (id)
            {
                case VerificationItemId.Distance:
                    // In both units a missing minimum becomes zero (0 or 0.00) while a missing
                    // maximum stays empty. So a range with only a 254 cm maximum shows as 0 - 100
                    // in inches.
                    if (displayUnit == DisplayUnit.Inch)
                    {
                        // メートルの単位からインチに戻して四捨五入
                        minimum = item.Minimum.HasValue ? Math.Round(CmToIn(item.Minimum.Value), 0, MidpointRounding.AwayFromZero).ToString("F0") : "0";
                        maximum = item.Maximum.HasValue ? Math.Round(CmToIn(item.Maximum.Value), 0, MidpointRounding.AwayFromZero).ToString("F0") : string.Empty;
                    }
                    else
                    {
                        minimum = item.Minimum.HasValue ? Math.Round(item.Minimum.Value.CmToM(), 2, MidpointRounding.AwayFromZero).ToString("F2") : "0.00";
                        maximum = item.Maximum.HasValue ? Math.Round(item.Maximum.Value.CmToM(), 2, MidpointRounding.AwayFromZero).ToString("F2") : string.Empty;
                    }
                    break;
                case VerificationItemId.Angle:
                    // Angle bounds are printed with two decimals, unlike the one-decimal angle
                    // result, and a missing minimum stays empty, so a maximum of 30 alone gives "
                    // - 30.00".
                    minimum = item.Minimum.HasValue ? item.Minimum.Value.ToString("F2") : string.Empty;
                    maximum = item.Maximum.HasValue ? item.Maximum.Value.ToString("F2") : string.Empty;
                    break;
                default:
                    // Clearing the separator makes unknown ids return an empty string rather than
                    // a bare dash.
                    separation = string.Empty;
                    break;
            }

            // When only one bound exists the dash remains, so a 1.00 minimum with no maximum gives
            // "1.00 - ".
            return minimum + separation + maximum;
        }


        /// <summary>
        /// 結果を表示用に紐付け
        /// </summary>
        /// <param name="verification">検証結果</param>
        public void BindFrom(VerificationItem? verification)
        {
            // A null input leaves all current values as they were.
            if (verification == null)
            {
                return;
            }

            // 前にメートルに設定されていたcmをまた単位によって変更する
            var displayUnit = DisplayUnit.Meter;
            // Any exception while reading the setting falls back to meters, so binding still
            // completes.
            try
            {
                displayUnit = _store.GetState().McoState.DisplayUnitSettings.DisplayUnit;
            }
            catch
            {
                displayUnit = DisplayUnit.Meter;
            }

            Id = verification.Id;
            // The name is the item label followed by the unit text for the chosen unit; unknown
            // ids give empty text for both.
            Name = verification.Id.GetName() + verification.Id.GetUnit(displayUnit);
            Result = GetResult(verification.Id.ToEnum(), verification.Result, displayUnit);
            // Status is cast to the nullable enum so that the shared GetStatus mapping applies;
            // unlisted values give empty text.
            Status = ((VerificationStatus?)verification.Status).GetStatus();
            Recommended = GetRecommended(verification.Id.ToEnum(), verification.Recommended, displayUnit);
            // The icon shows whenever the status text differs from the OK text, so Warn, Failed
            // and unknown statuses, which give empty text, all set it.
            HasWarnIcon = ((VerificationStatus?)verification.Status).GetStatus() !=
                          ((VerificationStatus?)VerificationStatus.Ok).GetStatus();
        }

        /// <summary>
        /// cmをインチに変更
        /// </summary>
        /// <param name="cm">距離</param>
        private static double CmToIn(double cm) => cm / 2.54;
    }
}
