/*
 * Lists the free-mode transfer sensitivity choices for the selected role and sends the chosen
 * degree to the store. The option list is built once, before the store subscriptions start. After
 * that, each change of the selected role's TransferSensitivity sets
 * CurrentFreeTransferSensitivity. The command dispatches whatever value the control passes to it,
 * tagged with CurrentRoleId.
 */
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace RoleSettingApp.ViewModels
{
    public class RoleDetailFreeTransferSensitivityViewModel : RoleDetailSettingsItemBase
    {
        private int? _currentFreeTransferSensitivity;
        private DelegateCommand<int?> _onFreeTransferSensitivityChanged;

        /// <summary>
        /// This initializer runs before the base constructor, which then calls
        /// InitializeBeforeSubscribing and replaces the collection.
        /// </summary>
        private ObservableCollection<ObservableTransferSensitivity> _freeTransferSensitivityList =
            new ObservableCollection<ObservableTransferSensitivity>();

        public RoleDetailFreeTransferSensitivityViewModel(IStore<State> store) : base(store)
        {
        }

        public ObservableCollection<ObservableTransferSensitivity> FreeTransferSensitivityList
        {
            get => _freeTransferSensitivityList;
            set => SetProperty(ref _freeTransferSensitivityList, value);
        }

        public int? CurrentFreeTransferSensitivity
        {
            get => _currentFreeTransferSensitivity;
            set => SetProperty(ref _currentFreeTransferSensitivity, value);
        }

        /// <summary>
        /// The parameter is dispatched unchanged, null included. CanExecute ignores the parameter
        /// and depends only on CanDetailChange.
        /// </summary>
        public DelegateCommand<int?> OnFreeTransferSensitivityChanged =>
            _onFreeTransferSensitivityChanged ??= new DelegateCommand<int?>(
                    (value) => { ChangeFreeTransferSensitivity(value); },
                    (_) => CanDetailChange)
                .ObservesProperty(() => CanDetailChange);

        protected override void InitializeBeforeSubscribing()
        {
            FreeTransferSensitivityList = GetTransferSensitivityDegreeList();
        }

        protected override object GetItemUpdateKey(State state)
        {
            // The key is the TransferSensitivity object itself, so UpdateItem reruns when default
            // equality sees a different object or null.
            return state.RoleDetailSettingState.RoleRowSelected.Free?.TransferSensitivity;
        }

        protected override void UpdateItem(Role value)
        {
            // With no Free section or no TransferSensitivity, the selection falls back to degree
            // 3.
            CurrentFreeTransferSensitivity = value.Free?.TransferSensitivity != null
                ? value.Free.TransferSensitivity.Degree
                : 3;
        }

        /// <summary>
        /// Index 0 becomes null and the rest keep their index, so the six entries read null, 1, 2,
        /// 3, 4, 5.
        /// </summary>
        private static ObservableCollection<ObservableTransferSensitivity> GetTransferSensitivityDegreeList() =>
            new ObservableCollection<ObservableTransferSensitivity>(new int[6]
                .Select((v, i) => new ObservableTransferSensitivity() { Value = i == 0 ? null : i }));

        private void ChangeFreeTransferSensitivity(int? value)
        {
            DispatchAction(new RoleDetailFreeTransferSensitivityChangedAction
                { Id = CurrentRoleId, Value = value });
        }
    }
}
