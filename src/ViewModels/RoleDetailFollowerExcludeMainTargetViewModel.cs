/*
 * Shows and edits the exclude-main-target option of the selected follower role. UpdateItem copies
 * the option and enables editing only when the follow target is a base point. The command sends
 * the bound value to the store as a single action, and the resulting state comes back through
 * UpdateItem.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class RoleDetailFollowerExcludeMainTargetViewModel : RoleDetailSettingsItemBase
    {
        public RoleDetailFollowerExcludeMainTargetViewModel(IStore<State> store) : base(store) { }

        private bool? _excludeMainTarget;
        public bool? ExcludeMainTarget { get => _excludeMainTarget; set => SetProperty(ref _excludeMainTarget, value); }

        private bool _canChange;
        public bool CanChange { get => _canChange; set => SetProperty(ref _canChange, value); }

        private DelegateCommand? _onExcludeMainTargetChanged;
        public DelegateCommand OnExcludeMainTargetChanged => _onExcludeMainTargetChanged ??= new DelegateCommand(() =>
        {
            ChangeExcludeMainTarget(ExcludeMainTarget);

        }, () => CanChange)
                    .ObservesProperty(() => CanChange);

        /// <summary>
        /// A change in the option, the follow target, the edit state or the selected role id gives
        /// an unequal key.
        /// </summary>
        protected override object GetItemUpdateKey(State state)
        {
            return
                (
                state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTargetOptions?.ExcludeMainTarget,
                state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
                state.RoleSetSettingState.EditState,
                state.RoleDetailSettingState.RoleRowSelected.Id
                );
        }

        protected override void InitializeBeforeSubscribing()
        {
            // Before the first store update the box reads false. Once a role arrives, a missing
            // option reads true.
            ExcludeMainTarget = false;
            CanChange = false;
        }

        protected override void UpdateItem(Role value)
        {
            ExcludeMainTarget = value.Follower?.FollowTargetOptions?.ExcludeMainTarget ?? true;
            // Only BasePoint makes the option editable. Every other target, and a role without
            // follower data, leaves it read-only.
            CanChange = value.Follower?.FollowTarget == FollowTarget.BasePoint;
        }

        private void ChangeExcludeMainTarget(bool? excludeMainTarget)
        {
            // A null value sends nothing, so the store keeps its previous setting.
            if (excludeMainTarget == null)
            {
                return;
            }

            var action = new RoleDetailFollowExcludeMainTargetChangedAction()
            {
                Id = CurrentRoleId,
                Value = excludeMainTarget.Value
            };

            DispatchAction(action);
        }
    }
}
