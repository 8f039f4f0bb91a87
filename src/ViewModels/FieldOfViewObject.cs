/*
 * Holds the values for drawing a camera's field of view as an arc: start and end points and size
 * as strings, a large-arc flag, two radii, an offset, and the role placement. Every value is
 * independent, and nothing here derives one value from another.
 */
using System.Windows;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class FieldOfViewObject : Drawable
    {
        #region クラス変数
        private RolePost _rolePost;
        /// <summary>
        /// The string values start empty rather than null.
        /// </summary>
        private string _arcStart = string.Empty;
        private string _arcEnd = string.Empty;
        private string _size = string.Empty;
        /// <summary>
        /// Defaults to false, and the radii and offsets default to 0 until they are set.
        /// </summary>
        private bool _isLargeArc = default;
        private double _radiusX = default;
        private double _radiusY = default;
        private double _offsetX = default;
        private double _offsetY = default;
        #endregion

        public FieldOfViewObject()
        {
        }

        #region プロパティ
        /// <summary>
        /// ロール配置
        /// </summary>
        public RolePost RolePost { get => _rolePost; set { SetProperty(ref _rolePost, value); } }
        public string ArcStart { get => _arcStart; set { SetProperty(ref _arcStart, value); } }
        public string ArcEnd { get => _arcEnd; set { SetProperty(ref _arcEnd, value); } }
        public string Size { get => _size; set { SetProperty(ref _size, value); } }
        public bool IsLargeArc { get => _isLargeArc; set { SetProperty(ref _isLargeArc, value); } }
        public double RadiusX { get => _radiusX; set { SetProperty(ref _radiusX, value); } }
        public double RadiusY { get => _radiusY; set { SetProperty(ref _radiusY, value); } }
        public double OffsetX { get => _offsetX; set { SetProperty(ref _offsetX, value); } }
        public double OffsetY { get => _offsetY; set { SetProperty(ref _offsetY, value); } }
        #endregion
    }
}
