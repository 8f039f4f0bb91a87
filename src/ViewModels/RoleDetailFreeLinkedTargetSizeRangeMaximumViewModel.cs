/*
 * Holds the free-mode linked target size range maximum for the selected role and keeps it in step
 * with the store. The base class calls UpdateItem whenever the selected role's stored maximum
 * changes, and UpdateItem passes that value through TargetSizeIconMapper with bounds -12 and 8,
 * then recomputes the icon state. While the value is changing, one command only refreshes the icon
 * state. When the change is final, the other command dispatches a maximum-changed action tagged
 * with CurrentRoleId. Both commands are enabled only while CanDetailChange is true.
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
    public class RoleDetailFreeLinkedTargetSizeRangeMaximumViewModel : RoleDetailSettingsItemBase
    {
        private double _currentFreeLinkedTargetSizeRangeMaximum;
        /// <summary>
        /// Icon value derived from CurrentFreeLinkedTargetSizeRangeMaximum; it is recomputed
        /// locally and never dispatched by this class.
        /// </summary>
        private TargetSize _currentFreeLinkedTargetSizeRangeMaximumState;
        private double _freeLinkedTargetSizeRangeMaxValue;
        private double _freeLinkedTargetSizeRangeMinValue;
        private double _freeLinkedTargetSizeRangeTickFrequency;
        private double _freeLinkedTargetSizeRangeTickValue;
        private DelegateCommand _onFreeLinkedTargetSizeRangeMaximumValueChanged;
        private DelegateCommand _onFreeLinkedTargetSizeRangeMaximumValueChanging;

        public RoleDetailFreeLinkedTargetSizeRangeMaximumViewModel(IStore<State> store) : base(store)
        {
        }

        public double CurrentFreeLinkedTargetSizeRangeMaximum
        {
            get => _currentFreeLinkedTargetSizeRangeMaximum;
            set => SetProperty(ref _currentFreeLinkedTargetSizeRangeMaximum, value);
        }

        public TargetSize CurrentFreeLinkedTargetSizeRangeMaximumState
        {
            get => _currentFreeLinkedTargetSizeRangeMaximumState;
            set => SetProperty(ref _currentFreeLinkedTargetSizeRangeMaximumState, value);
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
        /// Created once on first read. ObservesProperty re-queries CanExecute whenever
        /// CanDetailChange changes, so the bound control follows the edit state.
        /// </summary>
        public DelegateCommand OnFreeLinkedTargetSizeRangeMaximumValueChanged =>
            _onFreeLinkedTargetSizeRangeMaximumValueChanged ??=
                new DelegateCommand(ChangeFreeLinkedTargetSizeRangeMaximum, () => CanDetailChange)
                    .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// Recomputes only the icon state, so intermediate values show their icon without any
        /// action reaching the store.
        /// </summary>
        public DelegateCommand OnFreeLinkedTargetSizeRangeMaximumValueChanging =>
            _onFreeLinkedTargetSizeRangeMaximumValueChanging ??=
                new DelegateCommand(() => { UpdateCurrentFreeLinkedTargetSizeRangeMaximumState(); },
                        () => CanDetailChange)
                    .ObservesProperty(() => CanDetailChange);

        /// <summary>
        /// Runs from the base constructor before the store subscriptions exist and before this
        /// class's own constructor body, so it only sets plain values.
        /// </summary>
        protected override void InitializeBeforeSubscribing()
        {
            // Also the fallback in UpdateItem when the role has no stored maximum. A step of 4
            // splits -12 to 8 into five equal intervals.
            FreeLinkedTargetSizeRangeMaxValue = 8;
            FreeLinkedTargetSizeRangeMinValue = -12;
            FreeLinkedTargetSizeRangeTickFrequency = 4;
            FreeLinkedTargetSizeRangeTickValue = 1;
        }

        protected override object GetItemUpdateKey(State state)
        {
            // Null when Free, its range or the maximum is missing. The base class reruns
            // UpdateItem only when this key differs from the previous one.
            return state.RoleDetailSettingState.RoleRowSelected.Free?.LinkedTargetSizeRange?.Maximum;
        }

        protected override void UpdateItem(Role value)
        {
            // A missing link anywhere in Free, LinkedTargetSizeRange or Maximum falls back to 8,
            // the top of the range.
            var maximum = value.Free?.LinkedTargetSizeRange?.Maximum ?? FreeLinkedTargetSizeRangeMaxValue;
            CurrentFreeLinkedTargetSizeRangeMaximum = TargetSizeIconMapper.ValidateAndRoundToInt(maximum, -12, 8);
            // This runs inside the base class's selecting guard, so property changes made here
            // cannot dispatch back to the store.
            UpdateCurrentFreeLinkedTargetSizeRangeMaximumState();
        }

        private void ChangeFreeLinkedTargetSizeRangeMaximum()
        {
            // Applies the same -12 to 8 mapping used on load before sending. DispatchAction drops
            // the action while the base class is applying a store update.
            var value = TargetSizeIconMapper.ValidateAndRoundToInt(CurrentFreeLinkedTargetSizeRangeMaximum, -12, 8);
            DispatchAction(new RoleDetailFreeLinkedTargetSizeRangeMaximumChangedAction
                { Id = CurrentRoleId, Value = value });
        }

        private void UpdateCurrentFreeLinkedTargetSizeRangeMaximumState()
        {
            // The cast truncates toward zero, so a mid-drag value of -3.7 is mapped as -3 and 2.9
            // as 2. The bounds passed here are -12 and 16.
            CurrentFreeLinkedTargetSizeRangeMaximumState = TargetSizeIconMapper.MapIntToTargetSizeEnum(
                (int)CurrentFreeLinkedTargetSizeRangeMaximum, -12, 16);
        }
    }
}
