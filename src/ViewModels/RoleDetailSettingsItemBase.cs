/*
 * Base for the role detail settings items: it connects each item to the store and decides when
 * edits may be sent. Three store subscriptions, each filtered by DistinctUntilChanged, track the
 * selected role id, the edit permission and the item's own key from GetItemUpdateKey. The last
 * subscription feeds UpdateItem through a flag that blocks DispatchAction while store values are
 * being applied.
 */
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Models.States;
using System;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    public abstract class RoleDetailSettingsItemBase : BindableBase
    {
        private readonly IStore<State> _store;
        private bool _isSelecting;
        private int _currentRoleId;
        private bool _canDetailChange;

        public RoleDetailSettingsItemBase(IStore<State> store)
        {
            // Runs before _store is assigned and before the derived constructor body, so overrides
            // must not use the store or state set in a derived constructor.
            InitializeBeforeSubscribing();

            _store = store;
            // Anonymous types compare by their member values, so this fires only when the selected
            // Id actually changes.
            _store.DistinctUntilChanged(state => new { state.RoleDetailSettingState.RoleRowSelected.Id })
                .Subscribe(state => { UpdateCurrentRoleId(state.RoleDetailSettingState.RoleRowSelected.Id); });

            _store.DistinctUntilChanged(state => new
            {
                state.RoleSetSettingState?.EditState,
                state.RoleDetailSettingState.RoleRowSelected?.Id
            })
                .Subscribe(state =>
                {
                    UpdateCanDetailChange(state.RoleSetSettingState.EditState,
                        state.RoleDetailSettingState.RoleRowSelected?.Id);
                });

            _store.DistinctUntilChanged(state => GetItemUpdateKey(state))
                .Subscribe(state => { UpdateItemBase(state.RoleDetailSettingState.RoleRowSelected); });
        }

        public int CurrentRoleId
        {
            get => _currentRoleId;
            set => SetProperty(ref _currentRoleId, value);
        }

        public bool CanDetailChange
        {
            get => _canDetailChange;
            set => SetProperty(ref _canDetailChange, value);
        }

        protected abstract void InitializeBeforeSubscribing();

        protected abstract object GetItemUpdateKey(State state);

        protected abstract void UpdateItem(Role value);

        protected virtual void DispatchAction(IAction action)
        {
            // _isSelecting is true only while UpdateItem runs, so values copied from the store are
            // not echoed back as new actions.
            if (action != null && _isSelecting == false)
            {
                _store.Dispatch(action);
            }
        }

        protected virtual void UpdateCanDetailChange(EditState? state, int? roleId)
        {
            // When either value is null, CanDetailChange keeps its previous value. Editing with
            // role 50 gives true; Editing with role 0 or 51 gives false.
            if (state != null && roleId != null)
            {
                CanDetailChange = state == EditState.Editing && roleId >= 1 && roleId <= 50;
            }
        }

        private void UpdateItemBase(Role value)
        {
            // A null selected role skips the update and leaves the item's values as they were.
            if (value != null)
            {
                _isSelecting = true;
                UpdateItem(value);
                _isSelecting = false;
            }
        }

        private void UpdateCurrentRoleId(int value)
        {
            CurrentRoleId = value;
        }
    }
}
