/*
 * Lets a follower role pick its base point from a combo box that lists every BasePoint value. The
 * selection is taken from the selected role's follower options. Changing the selection dispatches
 * a change action, and only while the role's follow target is BasePoint.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// フォロワー向け基準点情報のビューモデル
    /// </summary>
    public class RoleDetailFollowerBasePointViewModel : RoleDetailSettingsItemBase
    {
        /// <summary>
        /// Shown selection; it starts at BasePoint.None and is replaced by the role's value in
        /// UpdateItem.
        /// </summary>
        private BasePoint? _currentBasePoint;
        private bool _canChangeBasePoint;

        /// <summary>
        /// コンボボックス選択項目
        /// </summary>
        public ObservableCollection<ObservableRoleDetailBasePoint> BasePointList
        {
            get => _basePointList;
            set => SetProperty(ref _basePointList, value);
        }

        /// <summary>
        /// 選択中の基準点
        /// </summary>
        public BasePoint? CurrentBasePoint
        {
            get => _currentBasePoint;
            set => SetProperty(ref _currentBasePoint, value);
        }

        /// <summary>
        /// 基準点にチェックが入っているか
        /// コンボボックスの制御を行う
        /// </summary>
        public bool CanChangeBasePoint
        {
            get => _canChangeBasePoint;
            set => SetProperty(ref _canChangeBasePoint, value);
        }

        /// <summary>
        /// コンボボックスの選択が変更されたとき
        /// </summary>
        public DelegateCommand<BasePoint?> OnBasePointChanged =>
            _onBasePointChanged ??= new DelegateCommand<BasePoint?>(value =>
            {
                ChangeBasePoint(value);
            },
            _ => CanChangeBasePoint)
            .ObservesProperty(() => CanChangeBasePoint);

        /// <summary>
        /// Filled with one entry per BasePoint value in InitializeBeforeSubscribing.
        /// </summary>
        private ObservableCollection<ObservableRoleDetailBasePoint> _basePointList = [];
        private DelegateCommand<BasePoint?>? _onBasePointChanged;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store">Store</param>
        public RoleDetailFollowerBasePointViewModel(IStore<State> store) : base(store)
        { }

        /// <summary>
        /// 更新キーを取得
        /// </summary>
        /// <param name="state">State</param>
        /// <returns>更新キー</returns>
        protected override object GetItemUpdateKey(State state)
            => new
            {
                state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTargetOptions?.BasePoint,
                state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
                state.RoleSetSettingState.EditState,
                state.RoleDetailSettingState.RoleRowSelected.Id,
            };

        /// <summary>
        /// データ初期化イベント
        /// </summary>
        protected override void InitializeBeforeSubscribing()
        {
            CurrentBasePoint = BasePoint.None;
            BasePointList = GetBasePointList();
        }

        /// <summary>
        /// データ通知更新
        /// </summary>
        /// <param name="value">更新情報</param>
        protected override void UpdateItem(Role value)
        {
            // A role with no Follower or no FollowTargetOptions shows default(BasePoint).
            CurrentBasePoint = value.Follower?.FollowTargetOptions?.BasePoint ?? default;
            // Enables the combo command only when the follow target is BasePoint; the command's
            // ObservesProperty re-checks it whenever this property changes.
            CanChangeBasePoint = value.Follower?.FollowTarget == FollowTarget.BasePoint;
        }

        /// <summary>
        /// フォロワー基準点 コンボボックスの選択項目を取得する。
        /// </summary>
        /// <returns></returns>
        private static ObservableCollection<ObservableRoleDetailBasePoint> GetBasePointList()
        {
            // Enum.GetValues returns the members ordered by their underlying value.
            return new(Enum.GetValues(typeof(BasePoint)).Cast<BasePoint>().Select(n => new ObservableRoleDetailBasePoint { Value = n }));
        }

        /// <summary>
        /// フォロワー設定の基準点を変更する。
        /// </summary>
        /// <param name="value">基準点</param>
        private void ChangeBasePoint(BasePoint? value)
        {
            // A null selection is sent as default(BasePoint).
            DispatchAction(new RoleDetailFollowBasePointChangedAction { Id = CurrentRoleId, Value = value ?? default });
        }
    }
}
