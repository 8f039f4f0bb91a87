/*
 * Canvas marker that adds a list of show/hide flags to the base geometry.
 */
using System.Collections.Generic;

namespace RoleSettingApp.ViewModels
{
    public class MarkerObject : Drawable
    {
        #region クラス変数
        /// <summary>
        /// Five entries in the order given in the remarks, all hidden at first. Changing an element
        /// in place raises no change notice; only assigning a new list does.
        /// </summary>
        private List<bool> _markerVisibleList = new List<bool> { false, false, false, false, false };
        #endregion

        public MarkerObject()
        {
        }


        #region プロパティ
        /// <summary>
        /// マーカー表示切替用リスト（true: 表示 / false: 非表示）
        /// </summary>
        /// <remarks>
        /// リストの先頭からRoleMarker、RoleObject、LiveStatus、FollowerTarget、LeaderTarget
        /// </remarks>
        public List<bool> MarkerVisibleList { get => _markerVisibleList; set { SetProperty(ref _markerVisibleList, value); } }
        #endregion
    }
}
