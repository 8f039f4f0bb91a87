/*
 * Canvas item for an area that adds a font size and the width and height of its text box to the
 * base geometry. All three start at 0 until set.
 */
namespace RoleSettingApp.ViewModels
{
    public class NoTrackAreaObject : Drawable
    {
        #region クラス変数
        /// <summary>
        /// These text-box sizes are kept apart from the base Width and Height, and setting one set
        /// never changes the other.
        /// </summary>
        private double _fontSize = default;
        private double _displayWidth = default;
        private double _displayHeight = default;
        #endregion

        public NoTrackAreaObject()
        {
        }

        #region プロパティ
        /// <summary>
        /// フォントサイズ
        /// </summary>
        public double FontSize { get => _fontSize; set { SetProperty(ref _fontSize, value); } }
        /// <summary>
        /// テキストボックスの横幅
        /// </summary>
        public double DisplayWidth { get => _displayWidth; set { SetProperty(ref _displayWidth, value); } }
        /// <summary>
        /// テキストボックスの縦幅
        /// </summary>
        public double DisplayHeight { get => _displayHeight; set { SetProperty(ref _displayHeight, value); } }
        #endregion
    }
}
