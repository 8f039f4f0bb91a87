/*
 * Shows and edits the close-up-following flag of the selected role's follower. UpdateItem copies
 * the flag, zoom kind, follow target and target size out of each store update into fields. The
 * command reads those cached fields to build one action that carries both the new flag and a
 * target size fitted to the range the new mode uses. That way the flag and its matching size
 * always travel together in a single dispatch.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class RoleDetailFollowerCloseUpFollowingViewModel : RoleDetailSettingsItemBase
    {
        public RoleDetailFollowerCloseUpFollowingViewModel(IStore<State> store) : base(store) { }

        private bool _closeUpFollowing;
        public bool CloseUpFollowing { get => _closeUpFollowing; set => SetProperty(ref _closeUpFollowing, value); }

        private bool _canChange;
        public bool CanChange { get => _canChange; set => SetProperty(ref _canChange, value); }

        private bool _closeUpFollowingVisible;
        public bool CloseUpFollowingVisible { get => _closeUpFollowingVisible; set => SetProperty(ref _closeUpFollowingVisible, value); }

        /// <summary>
        /// Cached target size from the store. The default of -12 is also the lower end of the
        /// non-close-up range used when the action is built.
        /// </summary>
        private int _targetSize = -12;

        private DelegateCommand? _onCloseUpFollowingChanged;

        private ZoomKind _zoomKind = ZoomKind.None;

        private FollowTarget _followTarget = FollowTarget.None;
        
        /// <summary>
        /// Prism re-queries the can-execute lambda whenever CanChange raises PropertyChanged, so
        /// the command is enabled and disabled together with the store-driven flag.
        /// </summary>
        public DelegateCommand OnCloseUpFollowingChanged => _onCloseUpFollowingChanged ??= new DelegateCommand(() =>
        {
            ChangeCloseUpFollowing(CloseUpFollowing);
        }, () => CanChange)
                    .ObservesProperty(() => CanChange);

        /// <summary>
        /// Value tuples compare element by element, so a change in any of these follower fields,
        /// the edit state or the selected role id gives an unequal key.
        /// </summary>
        protected override object GetItemUpdateKey(State state)
        {
            return
                (
            state.RoleDetailSettingState.RoleRowSelected.Follower?.TargetSize,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.CloseUp?.Enabled,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
            state.RoleSetSettingState.EditState,
            state.RoleDetailSettingState.RoleRowSelected.Id
            );
        }

        protected override void InitializeBeforeSubscribing()
        {
            CloseUpFollowing = false;
            CanChange = false;
        }

        protected override void UpdateItem(Role value)
        {
            CloseUpFollowing = value.Follower?.CloseUp?.Enabled ?? false;
            // Zoom is tested here as well as in the visibility flag below, so the toggle can be
            // visible yet disabled when the follow target is not one of the four allowed kinds.
            CanChange = IsChangable(value.Follower?.Zoom, value.Follower?.FollowTarget);
            CloseUpFollowingVisible = value.Follower?.Zoom == ZoomKind.Size;
            _targetSize = value.Follower?.TargetSize ?? -12;
            _zoomKind = value.Follower?.Zoom ?? ZoomKind.None;
            _followTarget = value.Follower?.FollowTarget ?? FollowTarget.None;
        }
        
        private static bool IsChangable(ZoomKind? zoomKind, FollowTarget? followTarget)
        {
            // Missing follower data, whether zoom or target, counts as not changeable.
            if (zoomKind == null || followTarget == null)
            {
                return false;
            }

            return  (followTarget == FollowTarget.Same || followTarget == FollowTarget.StageLeftEnd || followTarget == FollowTarget.StageRightEnd || followTarget == FollowTarget.BasePoint) &&
                    zoomKind == ZoomKind.Size;
        }

        private void ChangeCloseUpFollowing(bool? closeUpFollowing)
        {
            if (closeUpFollowing == null)
            {
                return;
            }
            var action = new RoleDetailFollowerCloseUpFollowingChangedActions()
            {
                Id = CurrentRoleId,
                CloseUpFollowing = closeUpFollowing.Value,
                TargetSize = RoleUtils.IsCloseUpFollowing(closeUpFollowing, _zoomKind, _followTarget)
                            ? TargetSizeIconMapper.ValidateAndRoundToInt(_targetSize, 4, 16)
                            : TargetSizeIconMapper.ValidateAndRoundToInt(_targetSize, -12, 8),
            };
            DispatchAction(action);
        }
    }
}
