/*
 * Camera item on the canvas that carries its number, role placement, leader and follow target,
 * plus six show/hide flags. It also derives two Visibility values from Leader and FollowTarget.
 * Those derived properties have no backing fields, so the setters of their inputs raise their
 * change notices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class CameraObject : Drawable
    {
        #region クラス変数
        /// <summary>
        /// Six entries in the order given in the remarks, all hidden at first; only assigning a new
        /// list raises a change notice.
        /// </summary>
        private List<bool> _cameraVisibleList = new List<bool> { false, false, false, false, false, false };
        private RolePost _rolePost;
        private RolePost _leaderRolePost;
        private FollowTarget _followTarget;
        private string _leader = string.Empty;
        private int _id = default;
        #endregion

        public CameraObject()
        {
        }

        #region プロパティ
        /// <summary>
        /// カメラのイラスト表示切替用リスト（true: 表示 / false: 非表示）
        /// </summary>
        /// <remarks>
        /// リストの先頭からRoleMarker、RoleObject、LiveStatus、FollowerTarget、LeaderTarget、Leader
        /// </remarks>
        public List<bool> CameraVisibleList { get => _cameraVisibleList; set { SetProperty(ref _cameraVisibleList, value); } }
        /// <summary>
        /// ロール配置
        /// </summary>
        public RolePost RolePost { get => _rolePost; set { SetProperty(ref _rolePost, value); } }
        /// <summary>
        /// リーダーのロール配置
        /// </summary>
        public RolePost LeaderRolePost { get => _leaderRolePost; set { SetProperty(ref _leaderRolePost, value); } }
        /// <summary>
        /// FollowTarget feeds both LeaderVisibility and AllVisibility, so both are re-raised, but
        /// only when the value actually changed.
        /// </summary>
        public FollowTarget FollowTarget { get => _followTarget; set { if (SetProperty(ref _followTarget, value)) { RaisePropertyChanged(nameof(LeaderVisibility)); RaisePropertyChanged(nameof(AllVisibility)); }; } }
        /// <summary>
        /// 番号
        /// </summary>
        public int ID { get => _id; set { SetProperty(ref _id, value); } }
        /// <summary>
        /// リーダー
        /// </summary>
        public string Leader { get => _leader; set { if (SetProperty(ref _leader, value)) { RaisePropertyChanged(nameof(LeaderVisibility)); }; } }
        /// <summary>
        /// リーダー配置線表示
        /// </summary>
        public Visibility LeaderVisibility
        {
            get
            {
                // Visible only when a leader is named and the target is not All. For example,
                // Leader "2" with FollowTarget All gives Hidden, and so does an empty Leader with
                // any target.
                if (!string.IsNullOrEmpty(Leader) && FollowTarget != FollowTarget.All)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        public Visibility AllVisibility
        {
            get
            {
                // Visible exactly when FollowTarget is All, so this and LeaderVisibility are never
                // Visible at the same time.
                if (FollowTarget != FollowTarget.All)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        #endregion
    }
}
