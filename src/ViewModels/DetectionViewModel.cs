using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// 被写体データのViewModel
    /// </summary>
    public class DetectionViewModel
    {
        #region Property
        /// <summary>
        /// 被写体データのx座標
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// 被写体データのy座標
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 被写体データの幅
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 被写体データの高さ
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 被写体データのスコア
        /// </summary>
        public int Score { get; set; }

        /// <summary>
        /// 被写体データの状態
        /// </summary>
        public DetectionStatus? Status { get; set; } = DetectionStatus.Unstable;
        #endregion
    }
}
