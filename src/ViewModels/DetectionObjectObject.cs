/*
 * Detection zone drawn as a centre circle and two border circles, with a border thickness, the
 * role placement, and a flag for whether it is a follower's target. Each value is set on its own.
 */
using System.Windows;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class DetectionObjectObject : Drawable
    {
        #region クラス変数
        private bool _isFollowerTarget = default;
        private RolePost _rolePost;
        /// <summary>
        /// The three circle sizes start at 0, and no ordering between them is enforced here.
        /// </summary>
        private double _mainCircleSize = default;
        private double _border1CircleSize = default;
        private double _border2CircleSize = default;
        private double _borderPixel = default;
        #endregion

        public DetectionObjectObject()
        {
        }

        #region プロパティ
        /// <summary>
        /// Border thickness, kept separate from the three circle sizes.
        /// </summary>
        public double BorderPixel { get => _borderPixel; set { SetProperty(ref _borderPixel, value); } }
        /// <summary>
        /// 検出区域の中心円のサイズ
        /// </summary>
        public double MainCircleSize { get => _mainCircleSize; set { SetProperty(ref _mainCircleSize, value); } }
        /// <summary>
        /// 検出区域のボーダー1の円のサイズ
        /// </summary>
        public double Border1CircleSize { get => _border1CircleSize; set { SetProperty(ref _border1CircleSize, value); } }
        /// <summary>
        /// 検出区域のボーダー2の円のサイズ
        /// </summary>
        public double Border2CircleSize { get => _border2CircleSize; set { SetProperty(ref _border2CircleSize, value); } }
        /// <summary>
        /// ロール配置
        /// </summary>
        public RolePost RolePost { get => _rolePost; set { SetProperty(ref _rolePost, value); } }
        /// <summary>
        /// 追従対象の場合はtrue
        /// </summary>
        public bool IsFollowerTarget { get => _isFollowerTarget; set { SetProperty(ref _isFollowerTarget, value); } }
        #endregion

    }
}
