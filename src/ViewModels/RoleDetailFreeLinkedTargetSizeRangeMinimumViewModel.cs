/*
 * Holds the free-mode linked target size range minimum for the selected role and keeps it in step
 * with the store. Whenever the selected role's stored minimum changes, the base class calls
 * UpdateItem. UpdateItem maps that value through TargetSizeIconMapper with bounds -12 and 8 and
 * refreshes the icon state. During a change, one command updates only the icon. The other command
 * dispatches a minimum-changed action carrying CurrentRoleId. Both commands are gated on
 * CanDetailChange.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using System.Linq.Expressions;

namespace RoleSettingApp.ViewModels
{
    public class RoleDetailFreeLinkedTargetSizeRangeMinimumViewModel : RoleDetailSettingsItemBase
    {
        private double _currentFreeLinkedTargetSizeRangeMinimum;
        /// <summary>
        /// Icon value derived from CurrentFreeLinkedTargetSizeRangeMinimum; it stays local to this
        /// view model and is not dispatched.
        /// </summary>
        private TargetSize _currentFreeLinkedTargetSizeRangeMinimumState;
        private double _freeLinkedTargetSizeRangeMaxValue;
        private double _freeLinkedTargetSizeRangeMinValue;
        private double _freeLinkedTargetSizeRangeTickFrequency;
        private double _freeLinkedTargetSizeRangeTickValue;
        private DelegateCommand _onFreeLinkedTargetSizeRangeMinimumValueChanged;
        private DelegateCommand _onFreeLinkedTargetSizeRangeMinimumValueChanging;

        public RoleDetailFreeLinkedTargetSizeRangeMinimumViewModel(IStore<State> store) : base(store)
        {
        }

        public double CurrentFreeLinkedTargetSizeRangeMinimum
        {
            get => _currentFreeLinkedTargetSizeRangeMinimum;
            set => SetProperty(ref _currentFreeLinkedTargetSizeRangeMinimum, value);
        }

        public TargetSize CurrentFreeLinkedTargetSizeRangeMinimumState
        {
            get => _currentFreeLinkedTargetSizeRangeMinimumState;
            set => SetProperty(ref _currentFreeLinkedTargetSizeRangeMinimumState, value);
        }

        public double FreeLinkedTargetSizeRangeMaxValue
        {
            get => _freeLinkedTargetSizeRangeMaxValue;
            set => SetProperty(ref _freeLinkedTargetSizeRangeMaxValue, value);
        }

        public double FreeLinkedTargetSizeRangeMinValue
        {
            get => _freeLinkedTargetSizeRangeMinValue;
            set => SetProperty(ref _freeLinkedTargetSizeRangeMinValue, value);
        }

        public double FreeLinkedTargetSizeRangeTickFrequency
        {
            get => _freeLinkedTargetSizeRangeTickFrequency;
            set => SetProperty(ref _freeLinkedTargetSizeRangeTickFrequency, value);
        }

        public double FreeLinkedTargetSizeRangeTickValue
        {
            get => _freeLinkedTargetSizeRangeTickValue;
            set => SetProperty(ref _freeLinkedTargetSizeRangeTickValue, value);
        }

        /// <summary>
        /// Built lazily once. ObservesProperty raises CanExecuteChanged when CanDetailChange flips,
        /// enabling or disabling the bound control.
        /// </summary>
        public DelegateCommand OnFreeLinkedTargetSizeRangeMinimumValueChanged =>
            _onFreeLinkedTargetSizeRangeMinimumValueChanged ??=
                new DelegateCommand(ChangeFreeLinkedTargetSizeRangeMinimum, () => CanDetailChange)
                    .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// Only the icon state is refreshed here, so dragging through values sends nothing to the
        /// store.
        /// </summary>
        public DelegateCommand OnFreeLinkedTargetSizeRangeMinimumValueChanging =>
            _onFreeLinkedTargetSizeRangeMinimumValueChanging ??=
                new DelegateCommand(() => { UpdateCurrentFreeLinkedTargetSizeRangeMinimumState(); },
                        () => CanDetailChange)
                    .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// Called by the base constructor before the subscriptions are made and before this
        /// constructor's body, so only plain values are set.
        /// </summary>
        protected override void InitializeBeforeSubscribing()
        {
            FreeLinkedTargetSizeRangeMaxValue = 8;
            // Also the fallback in UpdateItem when no minimum is stored. Ticks every 4 across -12
            // to 8 give five intervals.
            FreeLinkedTargetSizeRangeMinValue = -12;
            FreeLinkedTargetSizeRangeTickFrequency = 4;
            FreeLinkedTargetSizeRangeTickValue = 1;
        }

        protected override object GetItemUpdateKey(State state)
        {
            // The key becomes null if Free, the range or Minimum is absent. UpdateItem runs again
            // only when this key changes.
            return state.RoleDetailSettingState.RoleRowSelected.Free?.LinkedTargetSizeRange?.Minimum;
        }

        protected override void UpdateItem(Role value)
        {
            // Any missing link falls back to -12, the bottom of the range, unlike the maximum
            // item, which falls back to 8.
            var minimum = value.Free?.LinkedTargetSizeRange?.Minimum ?? FreeLinkedTargetSizeRangeMinValue;
            CurrentFreeLinkedTargetSizeRangeMinimum = TargetSizeIconMapper.ValidateAndRoundToInt(minimum, -12, 8);
            // Called under the base class's selecting guard, so nothing set here is dispatched
            // back.
            UpdateCurrentFreeLinkedTargetSizeRangeMinimumState();
        }

        private void ChangeFreeLinkedTargetSizeRangeMinimum()
        {
            // Uses the same -12 to 8 mapping as on load. DispatchAction suppresses the action
            // while a store update is being applied.
            var value = TargetSizeIconMapper.ValidateAndRoundToInt(CurrentFreeLinkedTargetSizeRangeMinimum, -12, 8);
            DispatchAction(new RoleDetailFreeLinkedTargetSizeRangeMinimumChangedAction
                { Id = CurrentRoleId, Value = value });
        }

        private void UpdateCurrentFreeLinkedTargetSizeRangeMinimumState()
        {
            // Truncation toward zero maps a mid-drag -7.5 as -7 and 0.9 as 0. The mapper is given
            // -12 and 16 here.
            CurrentFreeLinkedTargetSizeRangeMinimumState = TargetSizeIconMapper.MapIntToTargetSizeEnum(
                (int)CurrentFreeLinkedTargetSizeRangeMinimum, -12, 16);
        }
    }
}
