/*
 * Drives a two-thumb range editor for a follower camera's target size. UpdateItem reads the
 * selected role, turns its stored minimum and maximum into whole numbers, maps each end to a
 * TargetSize icon, and looks up the paired leader role so that role's free-post linked range can
 * be shown alongside. While a thumb moves, the changing command only refreshes the icon states.
 * The changed command validates both ends again and dispatches one action that carries the new
 * maximum and minimum. Editing is allowed only when the follower's zoom is not Size and it does
 * not follow All or Group; the zoom kind also sets the forward and reverse link flags.
 */
using System;
using System.Linq;
using Prism.Commands;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// フォロワーのターゲットサイズ幅アイコン取得
    /// </summary>
    public class RoleDetailFollowerTargetSizeRangeViewModel : RoleDetailSettingsItemBase
    {
        /// <summary>
        /// フィールド
        /// </summary>
        private readonly IStore<State> _store;
        /// <summary>
        /// Upper and lower ends of this follower's range, plus the icon state for each end;
        /// UpdateCurrentFollowerTargetSizeRangeTeleState recomputes the states from the numbers.
        /// </summary>
        private double _currentFollowerTargetSizeRangeUpperValue = default!;
        private double _currentFollowerTargetSizeRangeLowerValue = default!;
        private TargetSize _currentFollowerTargetSizeRangeUpperValueState = default!;
        private TargetSize _currentFollowerTargetSizeRangeLowerValueState = default!;
        /// <summary>
        /// Range of the paired leader role, shown for comparison; this class dispatches only the
        /// current values, never these.
        /// </summary>
        private double _linkedFollowerTargetSizeRangeUpperValue = default!;
        private double _linkedFollowerTargetSizeRangeLowerValue = default!;
        private TargetSize _linkedFollowerTargetSizeRangeUpperValueState = default!;
        private TargetSize _linkedFollowerTargetSizeRangeLowerValueState = default!;
        /// <summary>
        /// Slider limits and tick spacing, set by InitializeBeforeSubscribing and also used as the
        /// fallbacks when a role has no stored range.
        /// </summary>
        private double _followerTargetSizeRangeMaxValue = default!;
        private double _followerTargetSizeRangeMinValue = default!;
        private double _followerTargetSizeRangeTickFrequency = default!;
        private double _followerTargetSizeRangeTickValue = default!;
        private bool _canChange = default!;
        /// <summary>
        /// Starts as a forward link until UpdateItem reads the follower's zoom kind.
        /// </summary>
        private bool _isForwardLink = true;
        private bool _isReverseLink = false;
        /// <summary>
        /// Set to true by the drag start command and back to false by the drag end command.
        /// </summary>
        private bool _isDragging = false;
        /// <summary>
        /// Each command is built lazily on first access. Both value commands are disabled while
        /// CanDetailChange is false and re-query it whenever it changes.
        /// </summary>
        private DelegateCommand? _onFollowerTargetSizeRangeTeleValueChanged;
        private DelegateCommand? _onFollowerTargetSizeRangeTeleValueChanging;
        private DelegateCommand? _onDragStarted;
        private DelegateCommand? _onDragCompleted;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store">Store</param>
        public RoleDetailFollowerTargetSizeRangeViewModel(IStore<State> store) : base(store)
        {
            // Kept because UpdateItem needs the whole state, not just the selected role, to find
            // the linked leader.
            _store = store;
        }

        /// <summary>
        /// 編集可能かどうか
        /// </summary>
        public bool CanChange
        {
            get { return _canChange; }
            set { SetProperty(ref _canChange, value); }
        }

        /// <summary>
        /// アイコンのドラッグ状態を取得または設定する
        /// </summary>
        public bool IsDragging
        {
            get { return _isDragging; }
            set { SetProperty(ref _isDragging, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（左）
        /// </summary>
        public double CurrentFollowerTargetSizeRangeUpperValue
        {
            get { return _currentFollowerTargetSizeRangeUpperValue; }
            set { SetProperty(ref _currentFollowerTargetSizeRangeUpperValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（右）
        /// </summary>
        public double CurrentFollowerTargetSizeRangeLowerValue
        {
            get { return _currentFollowerTargetSizeRangeLowerValue; }
            set { SetProperty(ref _currentFollowerTargetSizeRangeLowerValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（左）の文言
        /// </summary>
        public TargetSize CurrentFollowerTargetSizeRangeUpperValueState
        {
            get { return _currentFollowerTargetSizeRangeUpperValueState; }
            set { SetProperty(ref _currentFollowerTargetSizeRangeUpperValueState, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（右）の文言
        /// </summary>
        public TargetSize CurrentFollowerTargetSizeRangeLowerValueState
        {
            get { return _currentFollowerTargetSizeRangeLowerValueState; }
            set { SetProperty(ref _currentFollowerTargetSizeRangeLowerValueState, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（左）
        /// </summary>
        public double LinkedFollowerTargetSizeRangeUpperValue
        {
            get { return _linkedFollowerTargetSizeRangeUpperValue; }
            set { SetProperty(ref _linkedFollowerTargetSizeRangeUpperValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（右）
        /// </summary>
        public double LinkedFollowerTargetSizeRangeLowerValue
        {
            get { return _linkedFollowerTargetSizeRangeLowerValue; }
            set { SetProperty(ref _linkedFollowerTargetSizeRangeLowerValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（左）の文言
        /// </summary>
        public TargetSize LinkedFollowerTargetSizeRangeUpperValueState
        {
            get { return _linkedFollowerTargetSizeRangeUpperValueState; }
            set { SetProperty(ref _linkedFollowerTargetSizeRangeUpperValueState, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange（右）の文言
        /// </summary>
        public TargetSize LinkedFollowerTargetSizeRangeLowerValueState
        {
            get { return _linkedFollowerTargetSizeRangeLowerValueState; }
            set { SetProperty(ref _linkedFollowerTargetSizeRangeLowerValueState, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange最大値
        /// </summary>
        public double FollowerTargetSizeRangeMaxValue
        {
            get { return _followerTargetSizeRangeMaxValue; }
            set { SetProperty(ref _followerTargetSizeRangeMaxValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange最小値
        /// </summary>
        public double FollowerTargetSizeRangeMinValue
        {
            get { return _followerTargetSizeRangeMinValue; }
            set { SetProperty(ref _followerTargetSizeRangeMinValue, value); }
        }

        /// <summary>
        /// 目盛りの間隔 
        /// </summary>
        public double FollowerTargetSizeRangeTickFrequency
        {
            get { return _followerTargetSizeRangeTickFrequency; }
            set { SetProperty(ref _followerTargetSizeRangeTickFrequency, value); }
        }

        /// <summary>
        /// 目盛りの間隔 
        /// </summary>
        public double FollowerTargetSizeRangeTickValue
        {
            get { return _followerTargetSizeRangeTickValue; }
            set { SetProperty(ref _followerTargetSizeRangeTickValue, value); }
        }

        /// <summary>
        /// ズーム順方向かどうかを取得または設定する
        /// </summary>
        public bool IsForwardLink
        {
            get { return _isForwardLink; }
            set
            {
                if (SetProperty(ref _isForwardLink, value))
                {
                    RaisePropertyChanged(nameof(IsForwardLink));
                }
            }
        }

        /// <summary>
        /// ズーム逆方向かどうか
        /// </summary>
        public bool IsReverseLink
        {
            get { return _isReverseLink; }
            set
            {
                if (SetProperty(ref _isReverseLink, value))
                {
                    RaisePropertyChanged(nameof(IsReverseLink));
                }
            }
        }

        /// <summary>
        /// フォロワーのTargetSizeRange値変更コマンド
        /// </summary>
        public DelegateCommand OnFollowerTargetSizeRangeTeleValueChanged =>
            _onFollowerTargetSizeRangeTeleValueChanged ??= new DelegateCommand(() => ChangeFollowerTargetSizeRange(), () => CanDetailChange)
                .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// フォロワーのTargetSizeRange値変更中コマンド
        /// </summary>
        public DelegateCommand OnFollowerTargetSizeRangeTeleValueChanging =>
            _onFollowerTargetSizeRangeTeleValueChanging ??= new DelegateCommand(() => UpdateCurrentFollowerTargetSizeRangeTeleState(), () => CanDetailChange)
                .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// フォロワーのTargetSizeRange値変更ドラッグ開始コマンド
        /// </summary>
        public DelegateCommand OnDragStarted =>
            _onDragStarted ??= new DelegateCommand(() => IsDragging = true);

        /// <summary>
        /// フォロワーのTargetSizeRange値変更ドラッグ終了コマンド
        /// </summary>
        public DelegateCommand OnDragCompleted =>
            _onDragCompleted ??= new DelegateCommand(() => IsDragging = false);

        /// <summary>
        /// 購読前の初期化処理
        /// </summary>
        protected override void InitializeBeforeSubscribing()
        {
            // The range slider spans -12 to 8 in steps of 1; a tick spacing of 4 puts marks at
            // -12, -8, -4, 0, 4 and 8.
            FollowerTargetSizeRangeMaxValue = 8;
            FollowerTargetSizeRangeMinValue = -12;
            FollowerTargetSizeRangeTickFrequency = 4;
            FollowerTargetSizeRangeTickValue = 1;
        }

        /// <summary>
        /// アイテム更新キー取得処理
        /// </summary>
        /// <param name="state">Stateクラス</param>
        /// <returns>監視対象プロパティ</returns>
        protected override object GetItemUpdateKey(State state)
        {
            // Bundles every state value this item depends on into an anonymous object, which
            // compares member by member. RoleSetList is included because the linked leader is
            // resolved through it, so a role set change also refreshes the linked range.
            return new
            {
                Maximum = state.RoleDetailSettingState.RoleRowSelected.Follower?.TargetSizeRange?.Maximum,
                Minimum = state.RoleDetailSettingState.RoleRowSelected.Follower?.TargetSizeRange?.Minimum,
                Zoom = state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
                FollowTarget = state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
                EditState = state.RoleSetSettingState.EditState,
                Id = state.RoleDetailSettingState.RoleRowSelected.Id,
                RoleSetList = state.RoleSetSettingState.RoleSetList
            };
        }

        /// <summary>
        /// アイテム更新処理
        /// </summary>
        /// <param name="value">Roleクラス</param>
        protected override void UpdateItem(Role value)
        {
            // A missing follower or range falls back to the slider extremes, so an unset range
            // shows as the full -12 to 8 span.
            var currentFollowerTargetSizeRangeLower = value.Follower?.TargetSizeRange?.Minimum ?? this.FollowerTargetSizeRangeMinValue;
            var currentFollowerTargetSizeRangeUpper = value.Follower?.TargetSizeRange?.Maximum ?? this.FollowerTargetSizeRangeMaxValue;

            // Both ends go through ValidateAndRoundToInt with the mapper's thresholds, so the
            // bound values are whole numbers before the icons are derived from them.
            CurrentFollowerTargetSizeRangeLowerValue = TargetSizeIconMapper.ValidateAndRoundToInt(currentFollowerTargetSizeRangeLower, TargetSizeIconMapper.MinThreshold, TargetSizeIconMapper.MaxThreshold);
            CurrentFollowerTargetSizeRangeUpperValue = TargetSizeIconMapper.ValidateAndRoundToInt(currentFollowerTargetSizeRangeUpper, TargetSizeIconMapper.MinThreshold, TargetSizeIconMapper.MaxThreshold);
            // The icon states are refreshed only after both numbers are assigned, because they are
            // computed from the current values.
            UpdateCurrentFollowerTargetSizeRangeTeleState();

            // ペアの役割取得
            if (_store != null)
            {
                // The full state is read here because the linked role is in the role list, not in
                // the selected role passed in.
                State state = _store!.GetState();
                Role? linkedRole = GetLinkedRole(state, value.Id);
                // Only a leader in the Free post contributes its linked range. If no leader is
                // found, linkedRole is null, the comparison is false, and the linked range resets
                // to -12 to 8.
                if (linkedRole?.Post == RolePost.Free)
                {
                    LinkedFollowerTargetSizeRangeUpperValue = linkedRole?.Free?.LinkedTargetSizeRange?.Maximum ?? FollowerTargetSizeRangeMaxValue;
                    LinkedFollowerTargetSizeRangeLowerValue = linkedRole?.Free?.LinkedTargetSizeRange?.Minimum ?? FollowerTargetSizeRangeMinValue;
                }
                else
                {
                    LinkedFollowerTargetSizeRangeUpperValue = FollowerTargetSizeRangeMaxValue;
                    LinkedFollowerTargetSizeRangeLowerValue = FollowerTargetSizeRangeMinValue;
                }

                // ペアのTargetSize値状態取得の判定
                LinkedFollowerTargetSizeRangeUpperValueState = TargetSizeIconMapper.MapIntToTargetSizeEnum((int)LinkedFollowerTargetSizeRangeUpperValue);
                LinkedFollowerTargetSizeRangeLowerValueState = TargetSizeIconMapper.MapIntToTargetSizeEnum((int)LinkedFollowerTargetSizeRangeLowerValue);
            }

            // A missing follower or zoom counts as Forward, so IsForwardLink ends true and
            // IsReverseLink false; a Size zoom clears both flags.
            var zoomKind = value.Follower?.Zoom ?? ZoomKind.Forward;
            // ズーム順方向かどうかを判定
            IsForwardLink = (zoomKind == ZoomKind.Forward);
            // ズーム逆方向かどうか
            IsReverseLink = (zoomKind == ZoomKind.Reverse);

            // 編集可能かどうかを判定
            CanChange = IsChangeable(value.Follower?.Zoom, value.Follower?.FollowTarget);

            // Raised after both flags are set, so bindings re-read both flags even when neither
            // setter saw a change.
            RaisePropertyChanged(nameof(IsForwardLink));
            RaisePropertyChanged(nameof(IsReverseLink));
        }

        /// <summary>
        /// 編集可能かどうか判定
        /// </summary>
        /// <param name="zoomKind">ズーム種類</param>
        /// <param name="followTarget">フォロー対象</param>
        /// <returns>編集の可否</returns>
        private static bool IsChangeable(ZoomKind? zoomKind, FollowTarget? followTarget)
        {
            // Nothing is editable unless both a zoom kind and a follow target are present.
            if (zoomKind == null || followTarget == null)
            { 
                return false;
            }
            // For example, Forward with None is editable, while Size with None, or Forward with
            // Group, is not.
            return zoomKind != ZoomKind.Size
                    && followTarget != FollowTarget.All
                    && followTarget != FollowTarget.Group;
        }

        /// <summary>
        /// フォロワー画角幅の変更
        /// </summary>
        private void ChangeFollowerTargetSizeRange()
        {
            // The values are validated and rounded again when committed, so the action carries
            // integers within the thresholds. The upper end becomes MaxValue and the lower end
            // MinValue, and both are sent for CurrentRoleId in one action.
            int upperValue = TargetSizeIconMapper.ValidateAndRoundToInt(CurrentFollowerTargetSizeRangeUpperValue, TargetSizeIconMapper.MinThreshold, TargetSizeIconMapper.MaxThreshold);
            int lowerValue = TargetSizeIconMapper.ValidateAndRoundToInt(CurrentFollowerTargetSizeRangeLowerValue, TargetSizeIconMapper.MinThreshold, TargetSizeIconMapper.MaxThreshold);

            DispatchAction(new RoleDetailFollowTargetSizeRangeChangedActions { Id = CurrentRoleId, MaxValue = upperValue, MinValue = lowerValue });
        }

        /// <summary>
        /// フォロワー画角幅の変更中
        /// </summary>
        private void UpdateCurrentFollowerTargetSizeRangeTeleState()
        {
            // Called on every slider movement and after each store update. The cast truncates
            // toward zero, so 2.6 maps as 2 and -2.6 as -2; the linked states in UpdateItem use
            // the same truncation.
            CurrentFollowerTargetSizeRangeUpperValueState = TargetSizeIconMapper.MapIntToTargetSizeEnum((int)CurrentFollowerTargetSizeRangeUpperValue);
            CurrentFollowerTargetSizeRangeLowerValueState = TargetSizeIconMapper.MapIntToTargetSizeEnum((int)CurrentFollowerTargetSizeRangeLowerValue);
        }

        /// <summary>
        /// リンクする役割を取得
        /// </summary>
        /// <param name="state">状態</param>
        /// <param name="currentRoleId">現在の役割ID</param>
        /// <returns>役割</returns>
        private Role? GetLinkedRole(State state, int currentRoleId)
        {
            // The leader id comes from RoleUtils.GetLeader, given the current role id, the role
            // set list and the active role set id. That id is then looked up in the role list, and
            // if nothing matches the method returns null.
            int roleset = state.RoleSettingState.RoleSetId;
            int linkedRoleId = RoleUtils.GetLeader(currentRoleId, state.RoleSetSettingState.RoleSetList, roleset);
            var matchingRoles = state.RoleSettingState.RoleList.Where(role => role.Id == linkedRoleId).ToList();
            return matchingRoles.Count > 0 ? matchingRoles[0] : null;
        }

    }
}
