/*
 * Drives the toggle that links a follower's zoom to the main camera. UpdateItem turns the toggle
 * on when the stored zoom is Forward or Reverse, remembers the zoom kind, and allows toggling only
 * when the follower does not target All or Group. The command ignores its parameter and dispatches
 * the flipped zoom: Size becomes Forward, and anything else becomes Size.
 */
using Prism.Commands;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using Redux;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// フォローズーム番号取得Kind
    /// </summary>
    public class RoleDetailFollowerZoomKindViewModel : RoleDetailSettingsItemBase
    {
        /// <summary>
        /// フィールド
        /// </summary>
        private ZoomKind _currentZoom;
        /// <summary>
        /// SizeLinkCanChange also gates the command, which re-queries it whenever it changes.
        /// </summary>
        private bool _isLinkMainCamera = default!;
        private bool _sizeLinkCanChange = default!;
        private DelegateCommand<ZoomKind?>? _onFollowZoomChanged;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="store">Store</param>
        public RoleDetailFollowerZoomKindViewModel(IStore<State> store) : base(store)
        {
        }

        /// <summary>
        /// メインカメラにフォローさせる
        /// </summary>
        public bool IsLinkMainCamera
        {
            get { return _isLinkMainCamera; }
            set { SetProperty(ref _isLinkMainCamera, value); }
        }

        /// <summary>
        /// 変更可能かどうか
        /// </summary>
        public bool SizeLinkCanChange
        {
            get { return _sizeLinkCanChange; }
            set { SetProperty(ref _sizeLinkCanChange, value); }
        }

        /// <summary>
        /// フォロワーのフォローズームKind値変更コマンド
        /// </summary>
        public DelegateCommand<ZoomKind?> OnFollowZoomChanged =>
            _onFollowZoomChanged ??= new DelegateCommand<ZoomKind?>((value) => ChangeFollowZoom(value), (value) => SizeLinkCanChange)
                .ObservesProperty(() => SizeLinkCanChange);

        /// <summary>
        /// アイテム更新キー取得処理
        /// </summary>
        /// <param name="state">Stateクラス</param>
        /// <returns>監視対象プロパティ</returns>
        protected override object GetItemUpdateKey(State state)
        {
            return new
            {
                FollowTarget = state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
                Zoom = state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
                Id = state.RoleDetailSettingState.RoleRowSelected.Id
            };
        }

        /// <summary>
        /// 購読前の初期化処理
        /// </summary>
        protected override void InitializeBeforeSubscribing()
        {
            // The toggle starts off until the first store update.
            this.IsLinkMainCamera = false;
        }

        /// <summary>
        /// アイテム更新処理
        /// </summary>
        /// <param name="value">Roleクラス</param>
        protected override void UpdateItem(Role value)
        {
            // メインカメラにフォローさせるの符号
            // 固定値状態からフォロワーを選択して強制デフォルト値取得時にくるのでこの判定処理になる
            IsLinkMainCamera = value.Follower?.Zoom == ZoomKind.Forward || value.Follower?.Zoom == ZoomKind.Reverse; 
            FollowTarget? currentFollowTarget = value.Follower?.FollowTarget;
            // A missing follower or zoom is treated as Forward, so the first toggle dispatches
            // Size.
            _currentZoom = value.Follower?.Zoom ?? ZoomKind.Forward;
            // A null follow target also passes both tests, so a role without a follower stays
            // toggleable.
            SizeLinkCanChange = currentFollowTarget != FollowTarget.All && currentFollowTarget != FollowTarget.Group;
        }

        /// <summary>
        /// フォロワーズームの変更
        /// </summary>
        private void ChangeFollowZoom(ZoomKind? value)
        {
            // The new kind comes only from the remembered zoom, so Reverse toggles to Size and
            // then back to Forward, not to Reverse.
            ZoomKind info = _currentZoom == ZoomKind.Size ? ZoomKind.Forward : ZoomKind.Size;
            DispatchAction(new RoleDetailFollowZoomChangedActions() { Id = CurrentRoleId, Value = info });
        }

    }
}
