/*
 * Drives the framing preview and the arrow and zoom buttons for the selected follower role. Each
 * store update goes through UpdateItem, which copies head offsets and target size into private
 * properties and picks the size range for close-up or normal following. It then recomputes the
 * preview ratios and the button enable flags from those values. Button commands never write the
 * store directly; they dispatch an action with the stepped value, and the new state comes back
 * through UpdateItem. A separate store subscription tracks whether frame-move adjustment is on,
 * which reverses the direction of every arrow.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    public class RoleDetailFollowerCompositionAdjustmentContentViewModel : RoleDetailSettingsItemBase
    {
        public RoleDetailFollowerCompositionAdjustmentContentViewModel(IStore<State> store) : base(store) 
        {
            // The store is kept in a field because UpdateFrameMove reads the current state outside
            // UpdateItem.
            _store = store;

            //フレームのON/OFFが切り替わった際の更新
            _store
                .Select(state => state.McoState.AdjustmentMethod?.CompositionAdjustment)
                .DistinctUntilChanged()
                .Subscribe(_ =>
                {
                    // DistinctUntilChanged lets only real changes of the adjustment mode reach
                    // here, so repeated updates with the same mode do nothing.
                    UpdateFrameMove();
                });
        }

        private readonly IStore<State> _store;

        /// <summary>
        /// Offsets and size are held in the store's step units. The arrows move them by one, and
        /// every step stops at -15 and 15.
        /// </summary>
        private int _followHeadVerticalOffset;
        private int FollowHeadVerticalOffset { get => _followHeadVerticalOffset; set => SetProperty(ref _followHeadVerticalOffset, value); }

        private int _followHeadHorizontalOffset;
        private int FollowHeadHorizontalOffset { get => _followHeadHorizontalOffset; set => SetProperty(ref _followHeadHorizontalOffset, value); }

        private int _followTargetSize;
        private int FollowTargetSize { get => _followTargetSize; set => SetProperty(ref _followTargetSize, value); }

        private bool _canChange;
        public bool CanChange { get => _canChange; set => SetProperty(ref _canChange, value); }

        /// <summary>
        /// The three display ratios are fractions of the preview image. They stay at 1.0 until
        /// UpdateCompositionDisplay first runs.
        /// </summary>
        private double _followHeadVerticalOffsetDisplayRatio = 1.0;
        public double FollowHeadVerticalOffsetDisplayRatio
        {
            get => _followHeadVerticalOffsetDisplayRatio;
            set => SetProperty(ref _followHeadVerticalOffsetDisplayRatio, value);
        }

        private double _followHeadHorizontalOffsetDisplayRatio = 1.0;
        public double FollowHeadHorizontalOffsetDisplayRatio
        {
            get => _followHeadHorizontalOffsetDisplayRatio;
            set => SetProperty(ref _followHeadHorizontalOffsetDisplayRatio, value);
        }

        private double _followTargetSizeDisplayRatio = 1.0;
        public double FollowTargetSizeDisplayRatio
        {
            get => _followTargetSizeDisplayRatio;
            set => SetProperty(ref _followTargetSizeDisplayRatio, value);
        }

        /// <summary>
        /// These bounds hold the size range for normal following. UpdateItem switches them to 4
        /// through 16 for close-up following.
        /// </summary>
        private int _roleFollowTargetSizeMax = 8;
        private int RoleFollowTargetSizeMax { get => _roleFollowTargetSizeMax; set => SetProperty(ref _roleFollowTargetSizeMax, value); }

        private int _roleFollowTargetSizeMin = -12;
        private int RoleFollowTargetSizeMin { get => _roleFollowTargetSizeMin; set => SetProperty(ref _roleFollowTargetSizeMin, value); }

        private bool _isFrameMove;
        public bool IsFrameMove { get => _isFrameMove; set => SetProperty(ref _isFrameMove, value); }

        private bool _isUpDownButtonVisible;
        public bool IsUpDownButtonVisible { get => _isUpDownButtonVisible; set => SetProperty(ref _isUpDownButtonVisible, value); }

        private bool _isLeftRightButtonVisible;
        public bool IsLeftRightButtonVisible { get => _isLeftRightButtonVisible; set => SetProperty(ref _isLeftRightButtonVisible, value); }

        private bool _isWideTeleButtonVisible;
        public bool IsWideTeleButtonVisible { get => _isWideTeleButtonVisible; set => SetProperty(ref _isWideTeleButtonVisible, value); }

        private bool _isPanTileAdjustmentVisible;
        public bool IsPanTileAdjustmentVisible { get => _isPanTileAdjustmentVisible; set => SetProperty(ref _isPanTileAdjustmentVisible, value); }

        private bool _isUpButtonEnabled;
        public bool IsUpButtonEnabled { get => _isUpButtonEnabled; set => SetProperty(ref _isUpButtonEnabled, value); }

        private bool _isDownButtonEnabled;
        public bool IsDownButtonEnabled { get => _isDownButtonEnabled; set => SetProperty(ref _isDownButtonEnabled, value); }

        private bool _isLeftButtonEnabled;
        public bool IsLeftButtonEnabled { get => _isLeftButtonEnabled; set => SetProperty(ref _isLeftButtonEnabled, value); }

        private bool _isRightButtonEnabled;
        public bool IsRightButtonEnabled { get => _isRightButtonEnabled; set => SetProperty(ref _isRightButtonEnabled, value); }

        private bool _isTeleButtonEnabled;
        public bool IsTeleButtonEnabled { get => _isTeleButtonEnabled; set => SetProperty(ref _isTeleButtonEnabled, value); }

        private bool _isWideButtonEnabled;
        public bool IsWideButtonEnabled { get => _isWideButtonEnabled; set => SetProperty(ref _isWideButtonEnabled, value); }

        private DelegateCommand? _onUpButtonClicked;
        public DelegateCommand OnUpButtonClicked => _onUpButtonClicked ??= new DelegateCommand(UpButtonClicked, () => IsUpButtonEnabled)
                    .ObservesProperty(() => IsUpButtonEnabled);

        private DelegateCommand? _onDownButtonClicked;
        public DelegateCommand OnDownButtonClicked => _onDownButtonClicked ??= new DelegateCommand(DownButtonClicked, () => IsDownButtonEnabled)
                    .ObservesProperty(() => IsDownButtonEnabled);

        private DelegateCommand? _onLeftButtonClicked;
        public DelegateCommand OnLeftButtonClicked => _onLeftButtonClicked ??= new DelegateCommand(LeftButtonClicked, () => IsLeftButtonEnabled)
                    .ObservesProperty(() => IsLeftButtonEnabled);

        private DelegateCommand? _onRightButtonClicked;
        public DelegateCommand OnRightButtonClicked => _onRightButtonClicked ??= new DelegateCommand(RightButtonClicked, () => IsRightButtonEnabled)
                    .ObservesProperty(() => IsRightButtonEnabled);

        private DelegateCommand? _onTeleButtonClicked;
        public DelegateCommand OnTeleButtonClicked => _onTeleButtonClicked ??= new DelegateCommand(IncrementTargetSize, () => IsTeleButtonEnabled)
            .ObservesProperty(() => IsTeleButtonEnabled);

        private DelegateCommand? _onWideButtonClicked;
        public DelegateCommand OnWideButtonClicked => _onWideButtonClicked ??= new DelegateCommand(DecrementTargetSize, () => IsWideButtonEnabled)
            .ObservesProperty(() => IsWideButtonEnabled);

        private bool _isShadowEnabled;
        public bool IsShadowEnabled { get => _isShadowEnabled; set => SetProperty(ref _isShadowEnabled, value); }


        /// <summary>
        /// The width is twice 5 times the tangent of half of 18 degrees, about 1.584. It cancels
        /// out of the face-width ratio and only scales the safe vertical limit.
        /// </summary>
        private readonly double _basePlaneWidth = 5.0 * Math.Tan(18.0 * Math.PI / 180 / 2) * 2; // 基準平面の横幅
        private readonly double _normalizedImagePointMax = 1.0; // 円の中心が(0.5, 0.5)になっていて円の半径が0.5になっているので1が最大値

        private readonly double _normalizedImagePointMin = 0.0;

        /// <summary>
        /// Post and the adjustment mode are part of the key, so switching either one reruns
        /// UpdateItem and rebuilds visibility and the arrow swap.
        /// </summary>
        protected override object GetItemUpdateKey(State state)
        {
            return
                (
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.HeadVerticalOffset,
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.HeadHorizontalOffset,
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.TargetSize,
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.Composition,
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
                    state.RoleDetailSettingState.RoleRowSelected.Follower?.CloseUp?.Enabled,
                    state.RoleDetailSettingState.RoleRowSelected.Post,
                    state.McoState.AdjustmentMethod.CompositionAdjustment,
                    state.RoleSetSettingState.EditState,
                    state.RoleDetailSettingState.RoleRowSelected.Id
                );
        }

        protected override void InitializeBeforeSubscribing()
        {
            // At this point offsets and size are still zero, so the first preview is drawn for
            // target size 0.
            UpdateCompositionDisplay(null);
        }

        protected override void UpdateItem(Role value)
        {
            if (value == null)
            {
                return;
            }

            var isFollowPost = value.Post == RolePost.Follower;
            // The horizontal offset is honoured only for All or Group targets or for Manual or
            // None composition. Otherwise it is forced to 0 and the left and right arrows are
            // hidden.
            var followEnable =
                value.Follower?.FollowTarget == FollowTarget.All ||
                value.Follower?.FollowTarget == FollowTarget.Group ||
                value.Follower?.Composition == FollowerComposition.Manual ||
                value.Follower?.Composition == FollowerComposition.None;

            FollowHeadVerticalOffset = (int)(value.Follower?.HeadVerticalOffset ?? Follower.GetDefaultValue().HeadVerticalOffset);
            FollowHeadHorizontalOffset = followEnable ? value.Follower?.HeadHorizontalOffset ?? 0 : 0;

            // Both bounds must be set before the size is mapped below, because the mapping reads
            // them.
            RoleFollowTargetSizeMax = RoleUtils.IsCloseUpFollowing(value) ? 16 : 8;
            RoleFollowTargetSizeMin = RoleUtils.IsCloseUpFollowing(value) ? 4 : -12;

            // A role that does not use size zoom maps 0, and a size-zoom role with no stored size
            // starts at the range minimum. A role whose post is not Follower always shows the
            // minimum.
            var roundToInt = TargetSizeIconMapper.ValidateAndRoundToInt(value.Follower?.Zoom == ZoomKind.Size ? value.Follower?.TargetSize ?? RoleFollowTargetSizeMin : 0, RoleFollowTargetSizeMin, RoleFollowTargetSizeMax);
            FollowTargetSize = isFollowPost ? roundToInt : RoleFollowTargetSizeMin;

            IsPanTileAdjustmentVisible = isFollowPost;
            IsUpDownButtonVisible = isFollowPost;
            IsLeftRightButtonVisible = isFollowPost && followEnable;
            IsWideTeleButtonVisible = isFollowPost && CanDetailChange && value.Follower?.Zoom == ZoomKind.Size;
            CanChange = CanDetailChange && isFollowPost;

            // Both calls read the properties set above, so they have to run last.
            UpdateCompositionDisplay(value);
            UpdateButtonEnabled(value);
        }



        private void UpdateFrameMove()
        {
            IsFrameMove = _store.GetState().McoState.AdjustmentMethod?.CompositionAdjustment == Composition.Frame;
        }

        /// <summary>
        /// The enable flags mirror the click handlers. Normal mode uses the limits written below,
        /// and the swaps reverse them whenever IsFrameMove is set.
        /// </summary>
        private void UpdateButtonEnabled(Role role)
        {
            var canDetailChangeAndFollowPost = CanDetailChange && role.Post == RolePost.Follower;
            // In normal mode Up lowers the vertical offset, so Up is blocked at -15 and Down at
            // 15. In frame-move mode the swap below moves each limit to the opposite button,
            // matching the reversed handlers.
            IsUpButtonEnabled = canDetailChangeAndFollowPost && FollowHeadVerticalOffset > -15;
            IsDownButtonEnabled = canDetailChangeAndFollowPost && FollowHeadVerticalOffset < 15;

            (IsUpButtonEnabled, IsDownButtonEnabled) = ValueSwap(IsUpButtonEnabled, IsDownButtonEnabled, IsFrameMove);

            bool isFollowTargetEnabled = canDetailChangeAndFollowPost &&
                               (role.Follower?.FollowTarget == FollowTarget.All ||
                               role.Follower?.FollowTarget == FollowTarget.Group ||
                               role.Follower?.Composition == FollowerComposition.Manual ||
                               role.Follower?.Composition == FollowerComposition.None);

            // In normal mode Left raises the horizontal offset, so Left stops at 15 and Right
            // stops at -15.
            IsLeftButtonEnabled = isFollowTargetEnabled && FollowHeadHorizontalOffset < 15;
            IsRightButtonEnabled = isFollowTargetEnabled && FollowHeadHorizontalOffset > -15;

            (IsLeftButtonEnabled, IsRightButtonEnabled) = ValueSwap(IsLeftButtonEnabled, IsRightButtonEnabled, IsFrameMove);

            bool canDetailChangeAndZoomSize = canDetailChangeAndFollowPost && role.Follower?.Zoom == ZoomKind.Size;

            // Wide lowers the size and Tele raises it, each stopping at the bound of whichever
            // range UpdateItem chose.
            IsWideButtonEnabled = canDetailChangeAndZoomSize && FollowTargetSize > RoleFollowTargetSizeMin;
            IsTeleButtonEnabled = canDetailChangeAndZoomSize && FollowTargetSize < RoleFollowTargetSizeMax;
        }

        private void UpdateCompositionDisplay(Role param)
        {
            // Size 0 gives 30 here, which yields a face-width ratio of 0.088 and a head position
            // of 0.29.
            var target_size = TargetSizeChange(FollowTargetSize);
            FollowTargetSizeDisplayRatio = CalcFaceWidthRatioFromTargetSize(target_size);

            // Horizontal offset 15 moves the head to 0.2 and -15 moves it to 0.8. Vertical offset
            // 15 adds 0.375.
            var CorrectE = FollowHeadHorizontalOffset * -0.02;
            var CorrectH = FollowHeadVerticalOffset * 0.025;

            var display_e = 0.0;
            var display_h = 0.0;

            display_e = 0.5 + CorrectE;

            // The close-up path skips the safe upper limit, so the head may reach the top edge.
            // Normal following keeps it at or below the limit.
            if (RoleUtils.IsCloseUpFollowing(param))
            {
                display_h = CalcHeadPosition(target_size) + CorrectH;
            }
            else
            {
                // At size 30 with vertical offset -15, the sum is 0.29 - 0.375 = -0.085. The limit
                // of about 0.196 wins here, while the close-up path clamps the same sum to 0.
                display_h = Math.Max(CalcHeadPosition(target_size) + CorrectH, CalcFaceSafeVLimitFromTargetSize(target_size));
            }

            FollowHeadHorizontalOffsetDisplayRatio = Math.Clamp(display_e, _normalizedImagePointMin, _normalizedImagePointMax);
            FollowHeadVerticalOffsetDisplayRatio = Math.Clamp(display_h, _normalizedImagePointMin, _normalizedImagePointMax);
        }

        private void UpButtonClicked()
        {
            // Frame-move mode reverses the direction, so Up raises the offset instead of lowering
            // it.
            Action action = IsFrameMove ? IncrementHeadVerticalOffset : DecrementHeadVerticalOffset;
            action.Invoke();
        }

        private void DownButtonClicked()
        {
            Action action = IsFrameMove ? DecrementHeadVerticalOffset : IncrementHeadVerticalOffset;
            action.Invoke();
        }

        private void RightButtonClicked()
        {
            Action action = IsFrameMove ? IncrementHeadHorizontalOffset : DecrementHeadHorizontalOffset;
            action.Invoke();
        }

        private void LeftButtonClicked()
        {
            Action action = IsFrameMove ? DecrementHeadHorizontalOffset : IncrementHeadHorizontalOffset;
            action.Invoke();
        }

        private void IncrementHeadVerticalOffset()
        {
            // The property moves one HeadVerticalOffset step of 5 before the enum check, so the
            // local value moves ahead of the store. If the new value is a defined
            // HeadVerticalOffset it is sent, and otherwise 15 is sent.
            if (FollowHeadVerticalOffset >= 15)
            {
                return;
            }
            //+5している理由：increment のボタンにFollowHeadVerticalOffsetで指定のtsを設定する
            var clampValue = Enum.IsDefined(typeof(HeadVerticalOffset), FollowHeadVerticalOffset += 5) ? FollowHeadVerticalOffset : 15;
            var action = new RoleDetailFollowHeadVerticalOffsetChangedActions
            {
                Id = CurrentRoleId,
                Value = (HeadVerticalOffset)clampValue,
            };
            DispatchAction(action);  
        }

        private void DecrementHeadVerticalOffset()
        {
            // This mirrors the increment: the local value drops first, and if the new value is not
            // a defined enum member, -15 is sent.
            if (FollowHeadVerticalOffset <= -15)
            {
                return;
            }
            //-5している理由：decrementのボタンにFollowHeadVerticalOffsetで指定のtsから-5の値を設定する
            var clampValue = Enum.IsDefined(typeof(HeadVerticalOffset), FollowHeadVerticalOffset -= 5) ? FollowHeadVerticalOffset : -15;
            var activeAction = new RoleDetailFollowHeadVerticalOffsetChangedActions
            {
                Id = CurrentRoleId,
                Value = (HeadVerticalOffset)clampValue,
            };
            DispatchAction(activeAction);
        }

        private void IncrementHeadHorizontalOffset()
        {
            if (FollowHeadHorizontalOffset >= 15)
            {
                return;
            }
            // The pre-increment changes the local property before dispatch. Unlike the vertical
            // offset, the plain int is sent with no enum check.
            var action = new RoleDetailFollowHeadHorizontalOffsetChangedActions
            {
                Id = CurrentRoleId,
                Value = ++FollowHeadHorizontalOffset,
            };
            DispatchAction(action);
        }

        private void DecrementHeadHorizontalOffset()
        {
            if (FollowHeadHorizontalOffset <= -15)
            {
                return;
            }
            var action = new RoleDetailFollowHeadHorizontalOffsetChangedActions
            {
                Id = CurrentRoleId,
                Value = --FollowHeadHorizontalOffset,
            };
            DispatchAction(action);
        }

        private void IncrementTargetSize()
        {
            // Unlike the offsets, FollowTargetSize is not changed locally; only the action carries
            // the stepped value, and the new size arrives through UpdateItem.
            if (FollowTargetSize >= RoleFollowTargetSizeMax)
            {
                return;
            }

            // The current size is mapped into the active range and then stepped by one. For
            // example, if 7 maps to 7 with maximum 8, the action sends 8, and the guard blocks the
            // next click.
            var clampValue = TargetSizeIconMapper.ValidateAndRoundToInt(FollowTargetSize, RoleFollowTargetSizeMin, RoleFollowTargetSizeMax);

            var action = new RoleDetailFollowTargetSizeChangedActions
            {
                Id = CurrentRoleId,
                Value = ++clampValue,
            };
            DispatchAction(action);
        }

        private void DecrementTargetSize()
        {
            if (FollowTargetSize <= RoleFollowTargetSizeMin )
            {
                return;
            }

            var clampValue = TargetSizeIconMapper.ValidateAndRoundToInt(FollowTargetSize, RoleFollowTargetSizeMin, RoleFollowTargetSizeMax);

            var action = new RoleDetailFollowTargetSizeChangedActions
            {
                Id = CurrentRoleId,
                Value = --clampValue,
            };
            DispatchAction(action);
        }

        private double TargetSizeChange(int target_size)
        {
            // This maps the step size linearly: -12 gives 24, 0 gives 30, 8 gives 34, 4 gives 32
            // and 16 gives 38.
            return 0.5 * target_size + 30.0;
        }

        private double CalcHeadPosition(double target_size)
        {
            var display_h = 0.0;

            // The three linear pieces meet exactly: at 26, both the first and second pieces give
            // 23, and at 30, both the second and third give 29. At 24 the result is 0.41, and at
            // 38 it is 0.61.
            if (target_size < 26.0)
            {
                display_h = -9.0 * target_size + 257.0;
            }
            else if (target_size < 30.0)
            {
                display_h = 1.5 * target_size - 16.0;
            }
            else
            {
                display_h = 4.0 * target_size - 91.0;
            }

            return display_h / 100.0;
        }

        /// <summary>
        /// ターゲットサイズを顔幅比率に変換する
        /// </summary>
        private double CalcFaceWidthRatioFromTargetSize(double target_size)
        {
            // Because both widths scale with _basePlaneWidth, the ratio reduces to 0.088 divided
            // by the normalize angle. That gives 0.088 at 30 and about 0.032 at 24.
            double faceDiameter = _basePlaneWidth * 0.088; // 顔はがバッチリ同じ切れるサイズが基準
            double normalizeAngle = GetNormalizeAngle(target_size);
            double basePlaneWidth = _basePlaneWidth * normalizeAngle;
            return faceDiameter / basePlaneWidth;
        }

        /// <summary>
        /// ターゲットサイズから顔の安全な上位置を計算する
        /// </summary>
        private double CalcFaceSafeVLimitFromTargetSize(double target_size)
        {
            double normalizeAngle = GetNormalizeAngle(target_size);
            // At 30 the height is about 0.891 and the limit about 0.196. At 24 the angle of about
            // 2.78 gives a height near 2.48 and a limit near 0.071.
            double basePlaneHeight = _basePlaneWidth * normalizeAngle / 1.7777777777777777;
            // 0 除算回避のため最小値をセットしておく
            basePlaneHeight = Math.Max(basePlaneHeight, 0.000001);

            double safeLimit = 0.175 / basePlaneHeight;
            return Math.Clamp(safeLimit, _normalizedImagePointMin, _normalizedImagePointMax);
        }

        /// <summary>
        /// ターゲットサイズから正規化角度を計算する
        /// </summary>
        private double GetNormalizeAngle(double target_size)
        {
            // The result is 1 at 30 and falls tenfold for every 13.5 above it. At 24 it is about
            // 2.78, and at 43.5 it is 0.1.
            double stdArgument = (30.0 - target_size) / 13.5;
            return Math.Pow(10.0, stdArgument);
        }
        /// <summary>
        /// 状態によって入力の値を入れ替える(true→入れ替え、false→そのまま返却)
        /// </summary>
        static internal (bool src1, bool src2) ValueSwap(bool src1, bool src2, bool isSwap) => 
            isSwap ? (src2, src1) :
                     (src1, src2);
    }
}
