/*
 * Line item with start and end coordinates and a role placement, on top of the base geometry.
 */
using System.Windows;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class LineObject : Drawable
    {
        #region クラス変数
        private RolePost _rolePost;
        private double _startX = default;
        private double _startY = default;
        private double _endX = default;
        private double _endY = default;
        #endregion

        public LineObject()
        {
        }

        #region プロパティ
        /// <summary>
        /// ロール配置
        /// </summary>
        public RolePost RolePost { get => _rolePost; set { SetProperty(ref _rolePost, value); } }
        /// <summary>
        /// The endpoints are separate from the inherited Top, Left, Width and Height; setting one
        /// set never updates the other.
        /// </summary>
        public double StartX { get => _startX; set { SetProperty(ref _startX, value); } }
        public double StartY { get => _startY; set { SetProperty(ref _startY, value); } }
        public double EndX { get => _endX; set { SetProperty(ref _endX, value); } }
        public double EndY { get => _endY; set { SetProperty(ref _endY, value); } }
        #endregion

    }
}
