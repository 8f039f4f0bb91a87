/*
 * Holds the display state of one camera role's settings panel for WPF binding: formatted setting
 * text, visibility flags, button enable flags and preview ratios, each raising change notification
 * through BindableBase.SetProperty. InitializeRoleSettings fills the text and the per-item
 * visibility from a Role and the machine status. UpdateFailSafeParams copies the follower's
 * offsets and size into properties, sets the size limits and recomputes the preview ratios.
 * UpdateFailSafeVisibility shows or hides the adjustment buttons and crop icons.
 * UpdateFailSafeEnabled reads the offset, size-limit and IsFrameMove properties, so it only gives
 * current results after UpdateFailSafeParams has run for the same Role.
 */
using System;
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System.Text.Json.Serialization;
namespace RoleSettingApp.ViewModels
{
    /// <summary>出力映像監視部の役割設定を表す ViewModel クラス。</summary>
    #pragma warning disable CS8618 // Migrated: non-nullable field initialization warnings
    public class MonitoringRoleSettings : BindableBase
    {
        /// <summary>役割の投稿者。</summary>
        private string _post = string.Empty;
        /// <summary>役割の名称。</summary>
        private string _roleName = string.Empty;
        /// <summary>追従方法。</summary>
        private string _followTarget = string.Empty;
        /// <summary>追従感度。</summary>
        private string _trackingSensitivity = string.Empty;
        /// <summary>基準点。</summary>
        private string _basePoint = string.Empty;
        /// <summary>順番。</summary>
        private string _index = string.Empty;
        /// <summary>範囲内前方基準。</summary>
        private string _groupPoint = string.Empty;
        /// <summary>迷い発生時の対処。</summary>
        private string _tallyLockMode = string.Empty;
        /// <summary>構図の左右微調整モード。</summary>
        private string _compositionHorizontal = string.Empty;
        /// <summary>顔の位置を元に計算した構図微調整UI用 8 段階レベル(縦)</summary>
        private double _followHeadVerticalOffsetDisplayRatio = 1;

        /// <summary>顔の位置を元に計算した構図微調整UI用 8 段階レベル(横)</summary>
        private double _followHeadHorizontalOffsetDisplayRatio = 1;

        /// <summary>顔の大きさを元に計算した構図微調整UI用 8 段階レベル</summary>
        private double _followTargetSizeDisplayRatio = 1;

        /// <summary>構図の顔サイズを大きくする上限値。</summary>
        private int _roleFollowTargetSizeMax = 8;

        /// <summary>構図の顔サイズを小さくする下限値。</summary>
        private int _roleFollowTargetSizeMin = -12;

        /// <summary>パン/チルト/ズーム位置: パン</summary>
        private string _panPosition = string.Empty;

        /// <summary>パン/チルト/ズーム位置: チルト</summary>
        private string _tiltPosition = string.Empty;

        /// <summary>パン/チルト/ズーム位置: ズーム</summary>
        private string _zoomPosition = string.Empty;

        /// <summary>画角中央頂点から側面と映像端との交点までの長さ(2*5*tan(9°))</summary>
        private double _basePlaneWidth = 5 * Math.Tan(Math.PI / 20d) * 2; // 5mあたりから

        /// <summary>UI 表現上の上限値。</summary>
        private double _normalizedImagePointMax = 1;

        /// <summary>UI 表現上の下限値。</summary>
        private double _normalizedImagePointMin;

        /// <summary>役割の種別。</summary>
        private RolePost _rolePost;

        /// <summary>構図の頭: 縦位置調整値。</summary>
        private int _followHeadVerticalOffset;

        /// <summary>構図の頭: 横位置調整値。</summary>
        private int _followHeadHorizontalOffset;

        /// <summary>構図の頭: 大きさ調整値。</summary>
        private int _followTargetSize;

        /// <summary>
        /// The visibility flags are written by SetVisiblilty and UpdateFailSafeVisibility.
        /// SetVisiblilty never touches the composition, up/down, left/right, wide/tele and
        /// size-link flags, so those change only through UpdateFailSafeVisibility.
        /// </summary>
        private bool _isPostVisible;
        private bool _isRoleNameVisible;
        private bool _isFollowTargetVisible;
        private bool _isBasePointVisible;
        private bool _isGroupPointVisible;
        private bool _isTallyLockModeVisible;
        private bool _isCompositionHorizontalVisible;
        private bool _isUpDownButtonVisible;
        private bool _isLeftRightButtonVisible;
        private bool _isWideTeleButtonVisible;
        private bool _isCompositionVisible;
        private bool _isPanTileAdjustmentVisible;
        private bool _isLinkedSizeVisible;
        private bool _isHorizontalMarginVisible;
        private bool _isHeadroomVisible;
        private bool _isCropIconVisible;
        private bool _isCropErrorIconVisible;
        private bool _isFixVisible;
        private bool _isSizeLinkVisible;
        /// <summary>
        /// Written only in SetRoleSettingsValue, and only for a Follower role with a non-null
        /// Follower, so for any other role it keeps whatever value it had before.
        /// </summary>
        private bool _isTargetSizeEnabled;
        /// <summary>
        /// The six button enable flags are written only by UpdateFailSafeEnabled, so they stay
        /// false until it runs.
        /// </summary>
        private bool _isUpButtonEnabled;
        private bool _isDownButtonEnabled;
        private bool _isLeftButtonEnabled;
        private bool _isRightButtonEnabled;
        private bool _isTeleButtonEnabled;
        private bool _isWideButtonEnabled;
        /// <summary>
        /// True only when the role is a Follower and the caller reported a frame move;
        /// UpdateFailSafeEnabled swaps the up/down and left/right enable pairs while it is set.
        /// </summary>
        private bool _isFrameMove;

        /// <summary>歩留まりプレビューのシャドウが有効（プレビュー用モード）か。</summary>
        private bool _isShadowEnabled = true;
        /// <summary>歩留まりプレビューのシャドウが有効（プレビュー用モード）か。</summary>
        public bool IsShadowEnabled { get => _isShadowEnabled; set => SetProperty(ref _isShadowEnabled, value); }

        /// <summary>役割の投稿者。</summary>
        public RolePost RolePost { get => _rolePost; set => SetProperty(ref _rolePost, value); }

        /// <summary>役割の投稿者。</summary>
        public string Post { get => _post; set => SetProperty(ref _post, value); }

        /// <summary>役割の名称</summary>
        public string RoleName { get => _roleName; set => SetProperty(ref _roleName, value); }

        /// <summary>追従方法。</summary>
        public string FollowTarget { get => _followTarget; set => SetProperty(ref _followTarget, value); }

        /// <summary>追従感度。</summary>
        public string TrackingSensitivity { get => _trackingSensitivity; set => SetProperty(ref _trackingSensitivity, value); }

        /// <summary>基準点。</summary>
        public string BasePoint { get => _basePoint; set => SetProperty(ref _basePoint, value); }

        /// <summary>順番。</summary>
        public string Index { get => _index; set => SetProperty(ref _index, value); }

        /// <summary>範囲内前方基準。</summary>
        public string GroupPoint { get => _groupPoint; set => SetProperty(ref _groupPoint, value); }

        /// <summary>迷い発生時の対処。</summary>
        public string TallyLockMode { get => _tallyLockMode; set => SetProperty(ref _tallyLockMode, value); }

        /// <summary>構図の左右微調整モード。</summary>
        public string CompositionHorizontal { get => _compositionHorizontal; set => SetProperty(ref _compositionHorizontal, value); }

        /// <summary>パン/チルト/ズーム位置: パン</summary>
        public string PanPosition { get => _panPosition; set => SetProperty(ref _panPosition, value); }

        /// <summary>パン/チルト/ズーム位置: チルト</summary>
        public string TiltPosition { get => _tiltPosition; set => SetProperty(ref _tiltPosition, value); }

        /// <summary>パン/チルト/ズーム位置: ズーム</summary>
        public string ZoomPosition { get => _zoomPosition; set => SetProperty(ref _zoomPosition, value); }

        /// <summary>構図の頭上方向</summary>
        public int FollowHeadVerticalOffset
        {
            get => _followHeadVerticalOffset;
            // Setting this alone refreshes neither the preview ratios nor the button states; those
            // are recomputed only by UpdateFailSafeParams and UpdateFailSafeEnabled.
            set => SetProperty(ref _followHeadVerticalOffset, value);
        }

        /// <summary>構図の頭: 横位置調整</summary>
        public int FollowHeadHorizontalOffset
        {
            get => _followHeadHorizontalOffset;
            // Kept at 0 by UpdateFailSafeParams unless the follow target or composition allows
            // horizontal adjustment, which centres the preview horizontally.
            set => SetProperty(ref _followHeadHorizontalOffset, value);
        }

        /// <summary>構図の頭: 大きさ調整</summary>
        public int FollowTargetSize
        {
            get => _followTargetSize;
            // Kept at 0 by UpdateFailSafeParams unless the follower zooms by size; Wide and Tele
            // compare it against RoleFollowTargetSizeMin and RoleFollowTargetSizeMax.
            set => SetProperty(ref _followTargetSize, value);
        }

        /// <summary>構図の顔サイズを大きくする上限値</summary>
        public int RoleFollowTargetSizeMax { get => _roleFollowTargetSizeMax; set => SetProperty(ref _roleFollowTargetSizeMax, value); }

        /// <summary>構図の顔サイズを小さくする下限値</summary>
        public int RoleFollowTargetSizeMin { get => _roleFollowTargetSizeMin; set => SetProperty(ref _roleFollowTargetSizeMin, value); }

        /// <summary>顔の位置を元に計算した構図微調整UI用 8 段階レベル(縦)</summary>
        public double FollowHeadVerticalOffsetDisplayRatio { get => _followHeadVerticalOffsetDisplayRatio; set => SetProperty(ref _followHeadVerticalOffsetDisplayRatio, value); }

        /// <summary>顔の位置を元に計算した構図微調整UI用 8 段階レベル(横)</summary>
        public double FollowHeadHorizontalOffsetDisplayRatio { get => _followHeadHorizontalOffsetDisplayRatio; set => SetProperty(ref _followHeadHorizontalOffsetDisplayRatio, value); }

        /// <summary>顔の大きさを元に計算した構図微調整UI用 8 段階レベル</summary>
        public double FollowTargetSizeDisplayRatio { get => _followTargetSizeDisplayRatio; set => SetProperty(ref _followTargetSizeDisplayRatio, value); }

        /// <summary>フレームムーブが実行中か</summary>
        public bool IsFrameMove
        {
            get => _isFrameMove;
            // The swap happens in UpdateFailSafeEnabled when it reads this value, not here, so the
            // enable flags change only on the next call to that method.
            set => SetProperty(ref _isFrameMove, value);
        }

        /// <summary>投稿者項目の表示状態</summary>
        public bool IsPostVisible { get => _isPostVisible; set => SetProperty(ref _isPostVisible, value); }

        /// <summary>役割項目の表示状態</summary>
        public bool IsRoleNameVisible { get => _isRoleNameVisible; set => SetProperty(ref _isRoleNameVisible, value); }

        /// <summary>追従方法項目の表示状態</summary>
        public bool IsFollowTargetVisible { get => _isFollowTargetVisible; set => SetProperty(ref _isFollowTargetVisible, value); }

        /// <summary>基準点項目の表示状態</summary>
        public bool IsBasePointVisible { get => _isBasePointVisible; set => SetProperty(ref _isBasePointVisible, value); }

        /// <summary>範囲内前方基準項目の表示状態</summary>
        public bool IsGroupPointVisible { get => _isGroupPointVisible; set => SetProperty(ref _isGroupPointVisible, value); }

        /// <summary>迷い発生時の対処項目の表示状態</summary>
        public bool IsTallyLockModeVisible { get => _isTallyLockModeVisible; set => SetProperty(ref _isTallyLockModeVisible, value); }

        /// <summary>構図の左右微調整モード項目の表示状態</summary>
        public bool IsCompositionHorizontalVisible { get => _isCompositionHorizontalVisible; set => SetProperty(ref _isCompositionHorizontalVisible, value); }

        /// <summary>構図の上下調整が表示されているか</summary>
        public bool IsUpDownButtonVisible { get => _isUpDownButtonVisible; set => SetProperty(ref _isUpDownButtonVisible, value); }

        /// <summary>構図の左右調整が表示されているか</summary>
        public bool IsLeftRightButtonVisible { get => _isLeftRightButtonVisible; set => SetProperty(ref _isLeftRightButtonVisible, value); }

        /// <summary>構図のWIDE/TELE調整ボタンが表示されているか</summary>
        public bool IsWideTeleButtonVisible { get => _isWideTeleButtonVisible; set => SetProperty(ref _isWideTeleButtonVisible, value); }

        /// <summary>顔トラッキング情報の表示状態</summary>
        public bool IsCompositionVisible { get => _isCompositionVisible; set => SetProperty(ref _isCompositionVisible, value); }

        /// <summary>PanTile調整項目の表示状態</summary>
        public bool IsPanTileAdjustmentVisible { get => _isPanTileAdjustmentVisible; set => SetProperty(ref _isPanTileAdjustmentVisible, value); }

        /// <summary>連動項目の表示状態</summary>
        public bool IsLinkedSizeVisible { get => _isLinkedSizeVisible; set => SetProperty(ref _isLinkedSizeVisible, value); }

        /// <summary>左右余白項目の表示状態</summary>
        public bool IsHorizontalMarginVisible { get => _isHorizontalMarginVisible; set => SetProperty(ref _isHorizontalMarginVisible, value); }

        /// <summary>頭上余白項目の表示状態</summary>
        public bool IsHeadroomVisible { get => _isHeadroomVisible; set => SetProperty(ref _isHeadroomVisible, value); }

        /// <summary>クロップアイコンの表示状態</summary>
        public bool IsCropIconVisible { get => _isCropIconVisible; set => SetProperty(ref _isCropIconVisible, value); }

        /// <summary>クロップエラーアイコンの表示状態</summary>
        public bool IsCropErrorIconVisible { get => _isCropErrorIconVisible; set => SetProperty(ref _isCropErrorIconVisible, value); }

        /// <summary>追従方法が「固定」の時に表示される項目の表示状態</summary>
        public bool IsFixVisible { get => _isFixVisible; set => SetProperty(ref _isFixVisible, value); }

        /// <summary> 追従対象映像出力方式によって輝度部の顔サイズ調整ボタンが表示されているか</summary>
        public bool IsTargetSizeEnabled
        {
            // The name says enabled, but it is bound as the size buttons' visibility condition and
            // is true exactly when the follower's Zoom is Size.
            get => _isTargetSizeEnabled;
            set => SetProperty(ref _isTargetSizeEnabled, value);
        }

        /// <summary>Enabled of Up button</summary>
        public bool IsUpButtonEnabled { get => _isUpButtonEnabled; set => SetProperty(ref _isUpButtonEnabled, value); }

        /// <summary>Enabled of Down button</summary>
        public bool IsDownButtonEnabled { get => _isDownButtonEnabled; set => SetProperty(ref _isDownButtonEnabled, value); }

        /// <summary>Enabled of Left button</summary>
        public bool IsLeftButtonEnabled { get => _isLeftButtonEnabled; set => SetProperty(ref _isLeftButtonEnabled, value); }

        /// <summary>Enabled of Right button</summary>
        public bool IsRightButtonEnabled { get => _isRightButtonEnabled; set => SetProperty(ref _isRightButtonEnabled, value); }

        /// <summary>Enabled of Wide button</summary>
        public bool IsWideButtonEnabled { get => _isWideButtonEnabled; set => SetProperty(ref _isWideButtonEnabled, value); }

        /// <summary>Enabled of Tele button</summary>
        public bool IsTeleButtonEnabled { get => _isTeleButtonEnabled; set => SetProperty(ref _isTeleButtonEnabled, value); }

        /// <summary>連動項目の表示状態。</summary>
        public bool IsSizeLinkVisible { get => _isSizeLinkVisible; set => SetProperty(ref _isSizeLinkVisible, value); }

        /// <summary>
        /// 引数で指定した状態で表示UIを決める
        /// </summary>
        /// <param name="param">Role情報</param>
        /// <param name="state">RoleSetting:情報共有画面の状態</param>
        public void InitializeRoleSettings(Role param, MachineStatus state)
        {
            // param must be non-null: SetRoleSettingsValue reads param.Id unconditionally, and
            // SetVisiblilty reads param.Post whenever state is Running.
            SetVisiblilty(param, state);
            SetRoleSettingsValue(param, state);
        }

        /// <summary>
        /// 撮影処理中に通知されたパンチルト値を表示データに反映する
        /// </summary>
        /// <param name="param">Role情報</param>
        /// <param name="isFrameMove">フレームムーブ実行中</param>
        public void UpdateFailSafeParams(Role param, bool isFrameMove)
        {
            // 追従にしないと変えられない部分
            var isFollowPost = param?.Post == RolePost.Follower;
            // Horizontal adjustment is allowed when the follow target is All or Group, or the
            // composition is Manual or None. Unlike the other two FailSafe methods, this one is
            // not also gated on the post being Follower.
            var isFollowTarget = param?.Follower?.FollowTarget == Models.States.FollowTarget.All
                || param?.Follower?.FollowTarget == Models.States.FollowTarget.Group
                || param?.Follower?.Composition == FollowerComposition.Manual
                || param?.Follower?.Composition == FollowerComposition.None;

            // FollowerSizeの時
            var isSizeFollowerComposition = param?.Follower?.Zoom == ZoomKind.Size;

            // Any role other than Follower forces IsFrameMove false, so its button pairs are never
            // swapped.
            IsFrameMove = isFollowPost & isFrameMove;
            // A null Role or Follower leaves the vertical offset at 0.
            FollowHeadVerticalOffset = (int)(param?.Follower?.HeadVerticalOffset ?? 0);
            // Outside the allowed targets and compositions the horizontal offset is forced to 0,
            // so the preview's horizontal ratio comes out as exactly 0.5.
            FollowHeadHorizontalOffset = isFollowTarget ? param?.Follower?.HeadHorizontalOffset ?? 0 : 0;
            // The size offset is forced to 0 unless Zoom is Size, which maps to the neutral target
            // size 30 in UpdateCompositionDisplay.
            FollowTargetSize = isSizeFollowerComposition ? param?.Follower?.TargetSize ?? 0 : 0;
            // Close-up following widens the upper limit to 16 and raises the lower limit to 4;
            // otherwise the limits are 8 and -12. Through TargetSizeChange these become target
            // sizes 32 to 38 and 24 to 34.
            RoleFollowTargetSizeMax = RoleUtils.IsCloseUpFollowing(param) ? 8 + 8 : 8 + 0;
            RoleFollowTargetSizeMin = RoleUtils.IsCloseUpFollowing(param) ? 8 + -4 : -12;
            // Must run after the three property assignments above, because it reads them back to
            // compute the preview ratios.
            UpdateCompositionDisplay(param);
        }

        /// <summary>
        /// Normalize vCamera State and (Following and Composition) parameters to determine if settings should be displayed
        /// </summary>
        /// <param name="status"></param>
        /// <param name="param"></param>
        /// <param name="isCrop"></param>
        public void UpdateFailSafeVisibility(MachineStatus status, Role param, bool isCrop)
        {
            // Anything other than Running hides every control below, whatever the role is.
            var statusRunning = status == MachineStatus.Running;

            // 状態が動作中かつフレーム検出の場合
            var isFollowPost = statusRunning && param?.Post == RolePost.Follower;

            // The vertical controls and the composition preview depend only on the post being
            // Follower while running.
            IsCompositionVisible = isFollowPost;
            IsUpDownButtonVisible = isFollowPost;

            var isFollowTarget = isFollowPost && (
                param?.Follower?.FollowTarget == Models.States.FollowTarget.All
                || param?.Follower?.FollowTarget == Models.States.FollowTarget.Group
                || param?.Follower?.Composition == FollowerComposition.Manual
                || param?.Follower?.Composition == FollowerComposition.None);
            // Same target and composition test as in UpdateFailSafeParams, here also requiring a
            // running Follower.
            IsLeftRightButtonVisible = isFollowTarget;

            // FollowerSizeの時
            var isSizeFollowerComposition = isFollowPost && param?.Follower?.Zoom == ZoomKind.Size;

            // For a running Follower exactly one of these shows: the Wide/Tele buttons when
            // zooming by size, otherwise the size link.
            IsWideTeleButtonVisible = isSizeFollowerComposition;
            IsSizeLinkVisible = isFollowPost && !isSizeFollowerComposition;

            // show crop error icon when follow post, auto crop is enabled and crop is not geometrically possible
            IsCropIconVisible = IsCropErrorIconVisible = false;
            // Both icons are cleared first, so a non-follower, a null Role or a disabled close-up
            // leaves both hidden. With close-up enabled, exactly one shows, chosen by isCrop.
            if (isFollowPost && param != null)
            {
                if (param.Follower?.CloseUp?.Enabled == true)
                {
                    if (isCrop)
                    {
                        IsCropIconVisible = true;
                    }
                    else
                    {
                        IsCropErrorIconVisible = true;
                    }
                }

            }

        }

        /// <summary>
        /// Normalize the states of buttons
        /// </summary>
        /// <param name="param"></param>
        public void UpdateFailSafeEnabled(Role param)
        {
            // This method does not check the machine status; only the post, the offsets and
            // IsFrameMove decide the results.
            var isFollowPost = param?.Post == RolePost.Follower;

            // Modify up and down button
            IsUpButtonEnabled = isFollowPost && -15 < FollowHeadVerticalOffset;
            // Up is enabled while the vertical offset is above -15 and Down while it is below 15,
            // so at -15 only Down works. The next line swaps the pair while IsFrameMove is true.
            IsDownButtonEnabled = isFollowPost && 15 > FollowHeadVerticalOffset;
            (IsUpButtonEnabled, IsDownButtonEnabled) = IsFrameMove ? (IsDownButtonEnabled, IsUpButtonEnabled) : (IsUpButtonEnabled, IsDownButtonEnabled);

            // Modify right and left button
            var isFollowTarget = isFollowPost
                && (param?.Follower?.FollowTarget == Models.States.FollowTarget.All
                || param?.Follower?.FollowTarget == Models.States.FollowTarget.Group
                || param?.Follower?.Composition == FollowerComposition.Manual
                || param?.Follower?.Composition == FollowerComposition.None);
            // The horizontal range is ±15 as well, but mirrored: Left stops at 15 and Right at
            // -15. The pair is swapped while IsFrameMove is true, just like up/down.
            IsLeftButtonEnabled = isFollowTarget && 15 > FollowHeadHorizontalOffset;
            IsRightButtonEnabled = isFollowTarget && -15 < FollowHeadHorizontalOffset;
            (IsLeftButtonEnabled, IsRightButtonEnabled) = IsFrameMove ? (IsRightButtonEnabled, IsLeftButtonEnabled) : (IsLeftButtonEnabled, IsRightButtonEnabled);

            // FollowerSizeの時
            var isSizeFollowerComposition = isFollowPost && param?.Follower?.Zoom == ZoomKind.Size;

            // Wide works while the size is above the lower limit and Tele while it is below the
            // upper one. In the non-close-up range, a size of 8 disables Tele and -12 disables
            // Wide.
            IsWideButtonEnabled = isSizeFollowerComposition && FollowTargetSize > RoleFollowTargetSizeMin;
            IsTeleButtonEnabled = isSizeFollowerComposition && FollowTargetSize < RoleFollowTargetSizeMax;
        }

        /// <summary>
        /// Turns the three offset properties into 0–1 preview ratios. Example with all offsets 0
        /// and no close-up: the target size is 30, the face width ratio is 0.088, the head position
        /// is 0.29 and the safe limit is about 0.196. That gives vertical 0.29 and horizontal 0.5.
        /// </summary>
        private void UpdateCompositionDisplay(Role param)
        {
            // target_size 換算値を計算
            var tmp_target_size = TargetSizeChange(FollowTargetSize);

            // 画角補正値を計算
            FollowTargetSizeDisplayRatio = CalcFaceWidthRatioFromTargetSize(tmp_target_size);

            // head_horizontal_offset 換算値を計算, 反転とスケール変換
            var tmp_offset_x = FollowHeadHorizontalOffset * -0.02d;

            // head_vertical_offset
            var tmp_offset_y = FollowHeadVerticalOffset * 0.025d;

            var tmp_lv = 0d;
            var tmp_H = 0d;

            // The horizontal offset is inverted around the centre: an offset of 15 gives 0.5 - 0.3
            // = 0.2, and -15 gives 0.8.
            tmp_lv = 0.5 + tmp_offset_x;
            // Only the non-close-up branch applies the lower safe limit to the head position.
            if (RoleUtils.IsCloseUpFollowing(param))
            {
                // Each vertical step adds 0.025: with target size 30 and an offset of 15, the
                // result is 0.29 + 0.375 = 0.665.
                tmp_H = CalcHeadPosition(tmp_target_size) + tmp_offset_y;
            }
            else
            {
                // With target size 30 and a vertical offset of -15, the result is 0.29 - 0.375 =
                // -0.085, which is raised to the safe limit of about 0.196.
                tmp_H = Math.Max(CalcHeadPosition(tmp_target_size) + tmp_offset_y, CalcFaceSafeVLimitFromTargetSize(tmp_target_size));
            }

            // Both ratios are clamped to the UI range, 0 to 1 as initialised, so out-of-range
            // offsets pin the preview to the edge.
            FollowHeadHorizontalOffsetDisplayRatio = Math.Clamp(tmp_lv, _normalizedImagePointMin, _normalizedImagePointMax);
            FollowHeadVerticalOffsetDisplayRatio = Math.Clamp(tmp_H, _normalizedImagePointMin, _normalizedImagePointMax);
        }
        /// <summary>
        /// 構図調整項目の項目表示を制御する
        /// </summary>
        /// <param name="param">Role情報</param>
        /// <param name="state">RoleSetting:情報光情報画面の状態</param>
        private void SetVisiblilty(Role param, MachineStatus state)
        {
            // Not running hides every settings item and returns before param is read, so param may
            // be null in that case.
            if (state != MachineStatus.Running)
            {
                IsPostVisible = false;
                IsRoleNameVisible = false;
                IsFollowTargetVisible = false;
                IsBasePointVisible = false;
                IsGroupPointVisible = false;
                IsTallyLockModeVisible = false;
                IsCompositionHorizontalVisible = false;
                IsPanTileAdjustmentVisible = false;
                IsLinkedSizeVisible = false;
                IsHorizontalMarginVisible = false;
                IsHeadroomVisible = false;
                IsCropIconVisible = false;
                IsCropErrorIconVisible = false;
                IsFixVisible = false;
                return;
            }

            // Reached only while running; the pan/tilt adjustment item is shown for every post,
            // including the default case.
            IsPanTileAdjustmentVisible = true; // PanTile調整項目の表示状態(動作中なら共通で表示)
            // param must be non-null here; the null-conditionals inside the Follower case guard
            // only Follower.
            switch (param.Post)
            {
                // 本体フレーム
                case RolePost.Free:
                    IsPostVisible = true;
                    IsRoleNameVisible = true;
                    IsFollowTargetVisible = false;
                    IsBasePointVisible = false;
                    IsGroupPointVisible = false;
                    IsTallyLockModeVisible = false;
                    IsCompositionHorizontalVisible = false;
                    IsLinkedSizeVisible = false;
                    IsHorizontalMarginVisible = false;
                    IsHeadroomVisible = false;
                    IsFixVisible = false;
                    break;

                // フレーム検出
                case RolePost.Follower:
                    IsPostVisible = true;
                    IsRoleNameVisible = true;
                    IsFollowTargetVisible = true;
                    // If Follower is null, the equality tests are false and the inequality tests
                    // true. That hides the base point and group items but shows composition
                    // horizontal, linked size and horizontal margin.
                    IsBasePointVisible = param?.Follower?.FollowTarget == Models.States.FollowTarget.BasePoint;
                    IsGroupPointVisible = param?.Follower?.FollowTarget == Models.States.FollowTarget.Group;
                    IsTallyLockModeVisible = true;
                    // Composition horizontal is hidden for the Group and All targets, the same
                    // targets that allow left/right adjustment.
                    IsCompositionHorizontalVisible = param?.Follower?.FollowTarget != Models.States.FollowTarget.Group && param?.Follower?.FollowTarget != Models.States.FollowTarget.All;
                    IsLinkedSizeVisible = param?.Follower?.FollowTarget != Models.States.FollowTarget.All;
                    // Horizontal margin is hidden when the composition is FaceDirection or the
                    // target is All.
                    IsHorizontalMarginVisible = !(param?.Follower?.Composition == FollowerComposition.FaceDirection) && !(param?.Follower?.FollowTarget == Models.States.FollowTarget.All);
                    IsHeadroomVisible = true;
                    IsFixVisible = false;
                    break;

                // 固定
                case RolePost.Fix:
                    IsPostVisible = true;
                    IsRoleNameVisible = true;
                    // A Fix role shows only the post, the name and the fixed-position items.
                    IsFixVisible = true;

                    IsFollowTargetVisible = false;
                    IsBasePointVisible = false;
                    IsGroupPointVisible = false;
                    IsTallyLockModeVisible = false;
                    IsCompositionHorizontalVisible = false;
                    IsLinkedSizeVisible = false;
                    IsHorizontalMarginVisible = false;
                    IsHeadroomVisible = false;
                    break;

                // 設定無し
                default:
                    // Any post value without a case hides all items except the pan/tilt item set
                    // above.
                    IsPostVisible = false;
                    IsRoleNameVisible = false;
                    IsFollowTargetVisible = false;
                    IsBasePointVisible = false;
                    IsGroupPointVisible = false;
                    IsTallyLockModeVisible = false;
                    IsCompositionHorizontalVisible = false;
                    IsLinkedSizeVisible = false;
                    IsHorizontalMarginVisible = false;
                    IsHeadroomVisible = false;
                    IsFixVisible = false;
                    break;
            }
        }

        /// <summary>
        /// 役割の情報を設定値に反映する
        /// </summary>
        /// <param name="param">Role情報</param>
        /// <param name="state">RoleSetting:情報共有画面の状態</param>
        private void SetRoleSettingsValue(Role param, MachineStatus state)
        {
            // Produces the role number mark, the Id, a colon, and then the name, or the notSet
            // resource text when the name is null or empty.
            RoleName = $"{Resources.roleNumberMark} {param.Id} : " + (string.IsNullOrEmpty(param.Name) ? Resources.notSet : param.Name);
            // When not running, RolePost is None even though the text below is still built from
            // param.Post.
            RolePost = state == MachineStatus.Running ? param.Post : RolePost.None;
            // The stored value is divided by 100 as a decimal, so 1234 shows as 12.34 in the
            // current culture's format, followed by a space.
            PanPosition = $"{param.Fix?.Pan / 100m} " ?? string.Empty;
            TiltPosition = $"{param.Fix?.Tilt / 100m} " ?? string.Empty;
            ZoomPosition = $"{param.Fix?.Zoom / 100m} " ?? string.Empty;

            // There is no default case, so for other posts Post and the follower texts keep their
            // previous values.
            switch (param.Post)
            {
                case RolePost.Free:
                    // The display text comes from the wrapper object's ToString, not from the enum
                    // value itself.
                    Post = new ObservableRoleDetailRolePost { Value = param.Post }.ToString();
                    break;

                case RolePost.Follower:
                    Post = new ObservableRoleDetailRolePost { Value = param.Post }.ToString();
                    // When Follower is null, all follower texts and IsTargetSizeEnabled keep their
                    // previous values.
                    if (param.Follower != null)
                    {
                        FollowTarget = new ObservableRoleDetailFollowTargetTrim { Value = param.Follower.FollowTarget }.ToString();
                        TrackingSensitivity = new ObservableRoleDetailSensitivity { Value = param.Follower.TrackingSensitivity }.ToString();
                        BasePoint = new ObservableRoleDetailBasePointTrim { Value = param.Follower.FollowTargetOptions?.BasePoint }.ToString();
                        Index = new ObservableRoleDetailIndex { Value = param.Follower.FollowTargetOptions?.Index }.ToString();
                        // Null options or a null group pass null start and end values into the
                        // range wrapper.
                        GroupPoint = new ObservableRoleDetailGroupRange
                        {
                            StartBase = param.Follower.FollowTargetOptions?.Group?.StartPoint?.Base,
                            StartIndex = param.Follower.FollowTargetOptions?.Group?.StartPoint?.Index,
                            EndBase = param.Follower.FollowTargetOptions?.Group?.EndPoint?.Base,
                            EndIndex = param.Follower.FollowTargetOptions?.Group?.EndPoint?.Index
                        }.ToString();
                        TallyLockMode = new ObservableRoleDetailTallyLockModeTrim { Value = param.Follower.TallyLockMode }.ToString();
                        CompositionHorizontal = new ObservableRoleDetailComposition { Value = param.Follower.Composition }.ToString();
                        IsTargetSizeEnabled = param.Follower.Zoom == ZoomKind.Size;
                    }
                    break;

                case RolePost.Fix:
                    Post = new ObservableRoleDetailRolePost { Value = param.Post }.ToString();
                    break;
            }
        }

        /// <summary>
        /// 顔サイズから正規化した画角補正値を計算
        /// </summary>
        /// <param name="target_size"> 現在の顔サイズ</param>
        /// <returns> 正規化した画角補正値</returns>
        private double TargetSizeChange(int target_size)
        {
            // Maps the size offset to a target size, half a unit per step around 30: 0 → 30, 8 →
            // 34, -12 → 24, 16 → 38, 4 → 32.
            return 0.5 * target_size + 30.0d;
        }

        /// <summary>
        /// 顔サイズ調整値に対応した頭上余白の位置を計算
        /// </summary>
        /// <param name="target_size"> 現在の顔サイズ</param>
        /// <returns> 頭上余白の位置</returns>
        private double CalcHeadPosition(double target_size)
        {
            var tmp = 0d;
            // A piecewise line in hundredths with breakpoints at 26 and 30. It is continuous: 26
            // gives 23 from both sides and 30 gives 29. For example, 24 → 0.41, 30 → 0.29, 34 →
            // 0.45, 38 → 0.61.
            if (target_size < 26d)
            {
                tmp = -9.0d * target_size + 257.0d;
            }
            else if (target_size < 30d)
            {
                tmp = 1.5d * target_size - 16.0d;
            }
            else
            {
                tmp = 4.0d * target_size - 91.0d;
            }

            tmp /= 100d;
            return tmp;
        }

        /// <summary>
        /// 顔サイズ調整値に対応した、画角に対する顔幅の比率を計算
        /// </summary>
        /// <param name="target_size"></param>
        /// <returns></returns>
        private double CalcFaceWidthRatioFromTargetSize(double target_size)
        {
            // The plane width cancels out, so the result is 0.088 divided by GetNormalizeAngle.
            // Target 30 gives 0.088, 34 gives about 0.174 and 24 gives about 0.032.
            const double REAL_FACE_RATIO = 0.088;
            var d = _basePlaneWidth * REAL_FACE_RATIO;
            var _ = (30d - target_size) / 13.5d;
            var a = GetNormalizeAngle(target_size);
            var b = _basePlaneWidth * a;
            var r = d / b;

            return r;
        }

        /// <summary>
        /// 顔サイズ調整値に対応した頭上余白の下限位置を計算
        /// </summary>
        /// <param name="target_size"></param>
        /// <returns></returns>
        private double CalcFaceSafeVLimitFromTargetSize(double target_size)
        {
            // The plane width of about 1.584 times 9/16 gives the frame height, about 0.891 at
            // angle factor 1. Dividing 0.175 by it gives about 0.196 at target 30, about 0.071 at
            // 24 and about 0.769 at 38.
            var a = GetNormalizeAngle(target_size);
            var b = _basePlaneWidth * a / (16.0d / 9.0d); // 画角；常に16:9
            // The angle factor is a power of ten and so positive, but the floor keeps the division
            // defined if b becomes vanishingly small.
            b = Math.Max(b, 1e-6); // ゼロ除算防止
            // The limit uses the same 0–1 clamp as the final ratios, so it can never push the head
            // position outside the UI range.
            var r = Math.Clamp(0.175 / b, _normalizedImagePointMin, _normalizedImagePointMax);

            return r;
        }

        /// <summary>
        /// 正規化した画角補正値を計算
        /// </summary>
        /// <param name="target_size"></param>
        /// <returns></returns>
        private double GetNormalizeAngle(double target_size)
        {
            // 画角[rad (画角半分) ]から、正規化して、0.1~10の値域に変換
            var rA = (30d - target_size) / 13.5d;
            // Target sizes 16.5, 30 and 43.5 give 10, 1 and 0.1. The size limits set in
            // UpdateFailSafeParams keep the target between 24 and 38, which gives about 2.78 down
            // to about 0.256.
            var r = Math.Pow(10d, rA);

            return r;
        }
    }
}
