/*
 * Drives a single-value slider for a follower camera's target size. UpdateItem first picks the
 * slider limits and the range label, depending on whether the role is close-up following. It then
 * clamps the stored size into those limits, derives its integer state and icon, and decides
 * whether the control is editable and how far its text is indented. While the thumb moves, the
 * changing command only refreshes the state and icon. The changed command validates the value
 * again against the same limits and dispatches it for the current role.
 */
using System.Linq;
using Prism.Commands;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using Redux;
using System.Windows;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// フォロワーのターゲットサイズアイコン取得
    /// </summary>
    public class RoleDetailFollowerTargetSizeViewModel : RoleDetailSettingsItemBase
    {
        /// <summary>
        /// フィールド
        /// </summary>
        private double _currentFollowerTargetSize = default!;
        /// <summary>
        /// Integer form of the current size, truncated from the double; the icon is mapped from
        /// this value.
        /// </summary>
        private int _currentFollowerTargetSizeState = default!;
        private double _followerTargetSizeMaxValue = default!;
        private double _followerTargetSizeMinValue = default!;
        private double _followerTargetSizeTickFrequency = default!;
        private double _followerTargetSizeTickValue = default!;
        private DelegateCommand? _onFollowerTargetSizeValueChanged;
        private DelegateCommand? _onFollowerTargetSizeValueChanging;
        private bool _canChange = default!;
        /// <summary>
        /// Left indent of the size text: none for All or Group targets, 8 for any other target.
        /// </summary>
        private Thickness _textMargin = new Thickness(0);
        private string _valueRange = string.Empty;
        private TargetSize _currentFollowerTargetSizeIcon = default!;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store">Store</param>
        public RoleDetailFollowerTargetSizeViewModel(IStore<State> store) : base(store)
        {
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
        /// トラッキング中サイズのマージンを取得または設定する
        /// </summary>
        public Thickness TextMargin
        {
            get { return _textMargin; }
            set { SetProperty(ref _textMargin, value); }
        }

        /// <summary>
        /// 値の範囲
        /// </summary>
        public string ValueRange
        {
            get { return _valueRange; }
            set { SetProperty(ref _valueRange, value); }
        }

        /// <summary>
        /// フォロワーのTargetSize
        /// </summary>
        public double CurrentFollowerTargetSize
        {
            get { return _currentFollowerTargetSize; }
            set { SetProperty(ref _currentFollowerTargetSize, value); }
        }

        /// <summary>
        /// フォロワーのTargetSizeの文言
        /// </summary>
        public int CurrentFollowerTargetSizeState
        {
            get { return _currentFollowerTargetSizeState; }
            set { SetProperty(ref _currentFollowerTargetSizeState, value); }
        }

        /// <summary>
        /// フォロワーのTargetSize最大値
        /// </summary>
        public double FollowerTargetSizeMaxValue
        {
            get { return _followerTargetSizeMaxValue; }
            set { SetProperty(ref _followerTargetSizeMaxValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSize最小値
        /// </summary>
        public double FollowerTargetSizeMinValue
        {
            get { return _followerTargetSizeMinValue; }
            set { SetProperty(ref _followerTargetSizeMinValue, value); }
        }

        /// <summary>
        /// 目盛りの間隔 
        /// </summary>
        public double FollowerTargetSizeTickFrequency
        {
            get { return _followerTargetSizeTickFrequency; }
            set { SetProperty(ref _followerTargetSizeTickFrequency, value); }
        }

        /// <summary>
        /// 目盛りの間隔 
        /// </summary>
        public double FollowerTargetSizeTickValue
        {
            get { return _followerTargetSizeTickValue; }
            set { SetProperty(ref _followerTargetSizeTickValue, value); }
        }

        /// <summary>
        /// フォロワーのTargetSize
        /// </summary>
        public TargetSize CurrentFollowerTargetSizeIcon
        {
            get { return _currentFollowerTargetSizeIcon; }
            set { SetProperty(ref _currentFollowerTargetSizeIcon, value); }
        }

        /// <summary>
        /// フォロワーのTargetSize値変更コマンド
        /// </summary>
        public DelegateCommand OnFollowerTargetSizeValueChanged =>
            _onFollowerTargetSizeValueChanged ??= new DelegateCommand(() => ChangeFollowerTargetSize(), () => CanDetailChange)
                .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// フォロワーのTargetSize値変更中コマンド
        /// </summary>
        public DelegateCommand OnFollowerTargetSizeValueChanging =>
            _onFollowerTargetSizeValueChanging ??= new DelegateCommand(() => UpdateCurrentFollowerTargetSizeState(), () => CanDetailChange)
                .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// 購読前の初期化処理
        /// </summary>
        protected override void InitializeBeforeSubscribing()
        {
            // The initial limits come from the mapper's normal thresholds. The label uses no
            // decimals, so limits of 1 and 9 would read "(1-9)"; UpdateItem later replaces it with
            // a resource string.
            FollowerTargetSizeMaxValue = TargetSizeIconMapper.MaxThreshold;
            FollowerTargetSizeMinValue = TargetSizeIconMapper.MinThreshold;
            FollowerTargetSizeTickFrequency = 4;
            FollowerTargetSizeTickValue = 1;
            ValueRange = $"({this.FollowerTargetSizeMinValue:0}-{this.FollowerTargetSizeMaxValue:0})";
        }

        /// <summary>
        /// アイテム更新キー取得処理
        /// </summary>
        /// <param name="state">Stateクラス</param>
        /// <returns>監視対象プロパティ</returns>
        protected override object GetItemUpdateKey(State state)
        {
            // CloseUp.Enabled is part of the key because the slider limits and label depend on
            // close-up following, not only on the size.
            return new
            {
                TargetSize = state.RoleDetailSettingState.RoleRowSelected.Follower?.TargetSize,
                Zoom = state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
                Enabled = state.RoleDetailSettingState.RoleRowSelected.Follower?.CloseUp?.Enabled,
                FollowTarget = state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
                EditState = state.RoleSetSettingState.EditState,
                Id = state.RoleDetailSettingState.RoleRowSelected.Id
            };
        }

        /// <summary>
        /// アイテム更新処理
        /// </summary>
        /// <param name="value">Roleクラス</param>
        protected override void UpdateItem(Role value)
        {
            // 閾値を設定
            FollowerTargetSizeMaxValue = RoleUtils.IsCloseUpFollowing(value) ? TargetSizeIconMapper.MaxThresholdForCloseUp : TargetSizeIconMapper.MaxThreshold;
            // Close-up following swaps in its own thresholds. They are set before the value below
            // is clamped, because the clamp reads them.
            FollowerTargetSizeMinValue = RoleUtils.IsCloseUpFollowing(value) ? TargetSizeIconMapper.MinThresholdForCloseUp : TargetSizeIconMapper.MinThreshold;

            // 値の範囲を設定
            ValueRange = RoleUtils.IsCloseUpFollowing(value) ? Resources.closeUpFollowingTargetSizeHyphenRange : Resources.normalTargetSizeHyphenRange;

            // TargetSizeを設定
            double currentTargetSize = value.Follower?.TargetSize ?? Follower.GetDefaultValue().TargetSize;
            // With no follower, the default follower's size is used. The value is then validated
            // against the limits chosen above, not the normal thresholds.
            CurrentFollowerTargetSize =  TargetSizeIconMapper.ValidateAndRoundToInt(currentTargetSize, FollowerTargetSizeMinValue, FollowerTargetSizeMaxValue);
            // The state and icon are refreshed only after the value is clamped, so both reflect
            // the stored, in-range size.
            UpdateCurrentFollowerTargetSizeState();

            // 編集可能かどうかを判定
            CanChange = IsChangable(value.Follower?.Zoom, value.Follower?.FollowTarget);

            // 距離固定かどうかを判定
            FollowTarget followTarget = value.Follower?.FollowTarget ?? FollowTarget.None;
            // A missing follower counts as None and gets the 8-unit left margin; only All and
            // Group get no margin.
            TextMargin = (followTarget == FollowTarget.All || followTarget == FollowTarget.Group) ? 
                new Thickness(0) : new Thickness(8, 0, 0, 0);
        }

        /// <summary>
        /// 編集可能かどうか判定
        /// </summary>
        /// <param name="zoomKind">ズーム種類</param>
        /// <param name="followTarget">フォロー対象</param>
        /// <returns>編集の可否</returns>
        private static bool IsChangable(ZoomKind? zoomKind, FollowTarget? followTarget)
        {
            // The slider is not editable unless both a zoom kind and a follow target are present.
            if (zoomKind == null || followTarget == null)
            { 
                return false;
            }
            // The two clauses together reduce to this: zoom is Size, or the target is All or
            // Group. For example, Size with None gives true and Forward with None gives false. For
            // non-null inputs this is the exact complement of the range view's check.
            return (zoomKind == ZoomKind.Size || followTarget == FollowTarget.All)
                || (zoomKind == ZoomKind.Size || followTarget == FollowTarget.Group);
        }

        /// <summary>
        /// フォロワー画角サイズの変更
        /// </summary>
        private void ChangeFollowerTargetSize()
        {
            // The value is validated against the current limits, so close-up limits also apply to
            // the dispatched value.
            int value = TargetSizeIconMapper.ValidateAndRoundToInt(CurrentFollowerTargetSize, FollowerTargetSizeMinValue, FollowerTargetSizeMaxValue);
            DispatchAction(new RoleDetailFollowTargetSizeChangedActions { Id = CurrentRoleId, Value = value });
        }

        /// <summary>
        /// フォロワー画角サイズの変更中
        /// </summary>
        private void UpdateCurrentFollowerTargetSizeState()
        {
            // The cast truncates toward zero, so 5.9 becomes 5. This runs on each thumb movement
            // and after every store update.
            CurrentFollowerTargetSizeState = (int)CurrentFollowerTargetSize;
            CurrentFollowerTargetSizeIcon = TargetSizeIconMapper.MapIntToTargetSizeEnum(CurrentFollowerTargetSizeState);
        }
    }
}
