/*
 * Overhead camera item that adds two show/hide flags to the base geometry.
 */
using System.Collections.Generic;

namespace RoleSettingApp.ViewModels
{
    public class OverheadCameraObject : Drawable
    {
        #region クラス変数
        /// <summary>
        /// Both flags start hidden; only assigning a new list raises a change notice.
        /// </summary>
        private List<bool> _cameraVisibleList = new List<bool> { false, false };
        #endregion

        public OverheadCameraObject()
        {
        }

        #region プロパティ
        /// <summary>
        /// カメラのイラスト表示切替用リスト（true: 表示 / false: 非表示）
        /// </summary>
        public List<bool> CameraVisibleList { get => _cameraVisibleList; set { SetProperty(ref _cameraVisibleList, value); } }
        #endregion
    }
}
