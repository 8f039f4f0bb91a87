/*
 * Base for every item drawn on the editor canvas: it holds position, size, scale and rotation as
 * change-notifying properties, so a bound view redraws whenever one of them is set.
 */
using System.Windows;
using Prism.Mvvm;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// SettingEditorCanvasに描画の基盤になるやつ
    /// </summary>
    public class Drawable : BindableBase
    {
        #region クラス変数
        private string _objectName = string.Empty;
        private double _top = default;
        private double _left = default;
        private double _width = default;
        private double _height = default;
        /// <summary>
        /// Backing field for Scale, not a separate property.
        /// </summary>
        private Point _directionPoint = default;
        private double _angle = default;
        #endregion

        public Drawable()
        {
            // Scale starts at (1,1) because default(Point) would be (0,0) and scale the item down
            // to nothing.
            Scale = new Point(1.0, 1.0);
        }

        #region プロパティ
        /// <summary>
        /// オブジェクト名
        /// </summary>
        public string ObjectName { get => _objectName; set { SetProperty(ref _objectName, value); } }
        /// <summary>
        /// 上
        /// </summary>
        public double Top { get => _top; set { SetProperty(ref _top, value); } }
        /// <summary>
        /// 左
        /// </summary>
        public double Left { get => _left; set { SetProperty(ref _left, value); } }
        /// <summary>
        /// 幅
        /// </summary>
        public double Width { get => _width; set { SetProperty(ref _width, value); } }
        /// <summary>
        /// 高さ
        /// </summary>
        public double Height { get => _height; set { SetProperty(ref _height, value); } }
        /// <summary>
        /// 拡縮、反転
        /// </summary>
        public Point Scale { get => _directionPoint; set { SetProperty(ref _directionPoint, value); } }
        /// <summary>
        /// 回転
        /// </summary>
        public double Angle { get => _angle; set { SetProperty(ref _angle, value); } }
        #endregion
    }
}
