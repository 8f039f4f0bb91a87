/*
 * Keeps a fixed grid of fifty role slots in step with the Redux store and turns grid gestures into
 * dispatched actions. Two store subscriptions drive the incoming side. One reacts to the edit
 * state, setting edit mode and which rows may pick a leader. The other refreshes every slot, its
 * leader, its warning flag and the assigned count whenever the role list, the role-set list or the
 * current role-set id changes. Commands bound to the grid work the other way: selection dispatches
 * the selected role, sorting replaces RoleList with a reordered copy, and delete dispatches the
 * actions that clear a role. The edit state kept by the first subscription gates delete, and the
 * remembered selected id lets a refresh dispatch the selection again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Controls;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    public class RoleSettingsViewModel : BindableBase
    {
        /// <summary>
        /// Matched against DataGridColumn.SortMemberPath in SortRoleList; a column whose path is
        /// none of these keeps the current order.
        /// </summary>
        private const string _sortMemberPath_RoleId = "RoleId";
        private const string _sortMemberPath_Post = "Post";
        private const string _sortMemberPath_RoleName = "RoleName";
        private const string _sortMemberPath_RoleDiagramLeader = "RoleDiagramLeader";
        private const string _sortMemberPath_ShootingTarget = "ShootingTarget";

        private readonly IStore<State> _store;

        /// <summary>
        /// Id of the last row found selected; UpdateRoleList compares refreshed slots against it to
        /// decide whether to send the selection again.
        /// </summary>
        private int _setectedRoleId;

        private bool _canSelect = true;
        public bool CanSelect {
            get => _canSelect;
            set => SetProperty(ref _canSelect, value);
        }

        private string? _roleCount;
        public string? RoleCount {
            get => _roleCount;
            set => SetProperty(ref _roleCount, value);
        }

        /// <summary>
        /// Last edit state received from the store; DeleteRole acts only while it is Editing.
        /// </summary>
        private EditState _editState;

        private bool _isEditMode;
        public bool IsEditMode {
            get => _isEditMode;
            set => SetProperty(ref _isEditMode, value);
        }

        private ObservableCollection<ObservableRole> _roleList = new ObservableCollection<ObservableRole>();
        public ObservableCollection<ObservableRole> RoleList {
            get => _roleList;
            set => SetProperty(ref _roleList, value);
        }

        private ObservableRole? _selectedRole;
        public ObservableRole? SelectedRole {
            get => _selectedRole;
            set => SetProperty(ref _selectedRole, value);
        }

        public RoleSettingsViewModel(IStore<State> store)
        {
            _store = store;

            // Creates slots 1 to 50 once: each of the fifty zeros becomes its index plus one, so a
            // slot's Value, RoleId and Item.Id share one number. Later store updates change these
            // objects in place; no slot is ever added or removed.
            RoleList = new ObservableCollection<ObservableRole>((new int[50])
                .Select((v, i) => v = i + 1)
                .Select(id => new ObservableRole(store)
                {
                    Value = id,
                    Item = new Role() { Id = id },
                    RoleId = id,
                }));
            // Counts slots whose post is anything but None, so three assigned roles give "(3/50)".
            RoleCount = $"({RoleList.Count(r => r.Item!.Post != RolePost.None)}/{RoleList.Count})";

            // The anonymous key compares by its members, so the handler runs only when a different
            // EditState value arrives.
            _store.DistinctUntilChanged(state => new
                {
                    EditState = state.RoleSetSettingState.EditState
                })
                .Subscribe(state =>
                {
                    EditModeChanged(state.RoleSetSettingState.EditState);
                });

            // The key holds list references and the id, so a new list instance triggers a refresh
            // while the same reference does not. EditState is passed on but is not part of the
            // key, so an edit-state change alone does not refresh the slots.
            _store.DistinctUntilChanged(state => new
                {
                    RoleList = state.RoleSettingState.RoleList,
                    RoleSetList = state.RoleSetSettingState.RoleSetList,
                    RoleSetId = state.RoleSettingState.RoleSetId,
                })
                .Subscribe(state =>
                {
                    UpdateRoleList(state.RoleSettingState.RoleList, state.RoleSetSettingState.RoleSetList, state.RoleSettingState.RoleSetId, state.RoleSetSettingState.EditState);
                });
        }

        private DelegateCommand? _onSelectionChanged;
        public DelegateCommand OnSelectionChanged
        {
            get
            {
                return _onSelectionChanged ??= new DelegateCommand(ChangeRoleSelected);
            }
        }

        private DelegateCommand<DataGridSortingEventArgs>? _onSorting;
        public DelegateCommand<DataGridSortingEventArgs> OnSorting
        {
            get
            {
                return _onSorting ??= new DelegateCommand<DataGridSortingEventArgs>((e) =>
                {
                    SortRoleList(e);
                });
            }
        }

        /// <summary>
        /// The bound row is passed as the parameter; DeleteRole ignores it unless all of its
        /// conditions hold.
        /// </summary>
        private DelegateCommand<ObservableRole?>? _onDeleteRole;
        public DelegateCommand<ObservableRole?> OnDeleteRole
        {
            get
            {
                return _onDeleteRole ??= new DelegateCommand<ObservableRole?>((role) =>
                {
                    DeleteRole(role);
                });
            }
        }

        private void ChangeRoleSelected()
        {
            // Uses the first row flagged IsSelected; when there is none, nothing is dispatched and
            // the remembered id keeps its previous value.
            var selected = RoleList.FirstOrDefault(vc => vc.IsSelected);
            if(selected is not null)
            {
                _setectedRoleId = selected.RoleId;
                // Sends the slot's current Item, so a call made after a refresh carries the
                // updated role.
                _store.Dispatch(new RoleRowSelectedActions()
                {
                    Value = selected.Item
                });
            }
        }

        private void EditModeChanged(EditState state)
        {
            // Leaving edit mode also clears the selected role.
            if (state == EditState.None)
            {
                SelectedRole = null;
            }
            RoleList.ToList().ForEach(r =>
            {
                // Leader choice is enabled only for follower slots during editing; all other
                // slots, and every slot outside editing, are disabled.
                r.CanSelectRoleDiagramLeader = state == EditState.Editing && r.Item?.Post == RolePost.Follower;
            });
            this._editState = state;
            IsEditMode = state == EditState.Editing;
        }

        private void SortRoleList(DataGridSortingEventArgs e)
        {
            // Marks the event handled so the DataGrid does not apply its own sort on top of the
            // replaced collection.
            e.Handled = true;
            var sortMemberPath = e.Column.SortMemberPath;
            // Flips the column's current direction: Ascending becomes Descending, while Descending
            // or no direction yet (the first click) becomes Ascending.
            var sortDirection = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            // Base order by RoleId. The later OrderBy or OrderByDescending sorts again, and LINQ
            // ordering is stable, so rows with equal keys stay in RoleId order. For example, two
            // slots with post None keep id 4 before id 9 in either direction.
            IOrderedEnumerable<ObservableRole> orderedRoleList = RoleList.OrderBy(c => c.RoleId);
            ObservableCollection<ObservableRole> sortRoleList;
            switch (sortDirection)
            {
                case ListSortDirection.Ascending:
                    switch (sortMemberPath)
                    {
                        case _sortMemberPath_RoleId:                    // 招集番号
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList)
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_Post:                      // 配置
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderBy(c => c.Post))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_RoleName:                  // ロール
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderBy(c => c.RoleName))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_RoleDiagramLeader:        // ダイアグラムリーダー
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderBy(c => c.CurrentRoleDiagramLeader))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_ShootingTarget:      // ショットターゲット
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderBy(c => c.ShootingTarget))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        // An unknown sort path copies the list in its current order.
                        default:
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in RoleList)
                            {
                                sortRoleList.Add(c);
                            }
                            break;
                    }
                    
                    break;

                default:
                    switch (sortMemberPath)
                    {
                        // Ids are unique, so sorting RoleList directly gives the same order as
                        // starting from the RoleId base.
                        case _sortMemberPath_RoleId:                    // 招集番号
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in RoleList.OrderByDescending(c => c.RoleId))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_Post:                      // 配置
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderByDescending(c => c.Post))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_RoleName:                  // ロール
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderByDescending(c => c.RoleName))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_RoleDiagramLeader:        // ダイアグラムリーダー
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderByDescending(c => c.CurrentRoleDiagramLeader))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        case _sortMemberPath_ShootingTarget:      // ショットターゲット
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in orderedRoleList.OrderByDescending(c => c.ShootingTarget))
                            {
                                sortRoleList.Add(c);
                            }
                            break;

                        default:
                            sortRoleList = new ObservableCollection<ObservableRole>();
                            foreach (ObservableRole c in RoleList)
                            {
                                sortRoleList.Add(c);
                            }
                            break;
                    }
                    break;
            }

            // A new collection replaces RoleList, raising one change for the whole property; the
            // slot objects in it are the same ones.
            RoleList = sortRoleList;
            // Storing the new direction lets the next click on this column flip it again.
            e.Column.SortDirection = sortDirection;
        }

        private void DeleteRole(ObservableRole? role)
        {
            // Acts only on a selected row with an assigned post while editing; any other call does
            // nothing.
            if(role is not null && role.IsSelected && _editState == EditState.Editing && role.RolePost != RolePost.None)
            {
                // Items of all assigned slots, including the one being cleared, feed the leader
                // lookup.
                List<Role> roles = RoleList.Where(r => r.Item!.Post != RolePost.None).Select(r => r.Item!).ToList();
                // A follower gets the lowest-id Free role other than itself, or 0 if there is
                // none; other posts get 0. For example, Free roles 12 and 5 give 5.
                int leaderId = role.RolePost == RolePost.Follower ? RoleUtils.GetFirstMainRoleId(roles, role.RoleId) : 0;

                // Three actions go out in this order: the post is set to None with that leader,
                // the role details are cleared, and then the follower is sent for this role set
                // with leader 0.
                _store.Dispatch(new RoleDetailRolePostChangedActions()
                {
                    Id = role.RoleId,
                    Value = RolePost.None,
                    Leader = leaderId
                });
                _store.Dispatch(new RoleDetailClearClickedAction()
                {
                    Id = role.RoleId
                });
                _store.Dispatch(new RoleDiagramChangedActions()
                {
                    RoleSetId = role.RoleSetId,
                    Follower = role.RoleId,
                    Leader = 0
                });
            }
        }

        private void UpdateRoleList(List<Role>? roleList, List<RoleSet>? roleSetList, int roleSetId, EditState state)
        {
            // If either list is null the refresh is skipped entirely, and slots, flags and the
            // count stay as they were.
            if (roleList is not null && roleSetList != null) {
                var updatedRoleIds = new List<int>(); 

                foreach (var item in RoleList)
                {
                    // Collects the ids of slots whose UpdateItem returned true, for the selection
                    // check after the loop.
                    if (item.UpdateItem(roleSetId, roleList, state))
                        updatedRoleIds.Add(item.RoleId);

                    // GetLeader returns 0 when the slot has no diagram entry in the current role
                    // set.
                    var leader = RoleUtils.GetLeader(item.RoleId, roleSetList, roleSetId);
                    if (item.CurrentRoleDiagramLeader != leader)
                    {
                        item.CurrentRoleDiagramLeader = leader;
                    }
                    // The warning shows only when the follower needs a leader, has none, and the
                    // role appears in the current set's relationship diagram.
                    item.IsVisibleRoleDiagramLeaderWarning = RoleUtils.IsRoleDiagramWarn(leader, item.Item) && IsRoleAssigned(item.RoleId, roleSetList, roleSetId);
                }
                RoleCount = $"({RoleList.Count(r => r.Item!.Post != RolePost.None)}/{RoleList.Count})";

                // Sends the selection again only when the selected slot itself was updated, so the
                // store receives its new Item.
                if (updatedRoleIds.Any(v => v == _setectedRoleId))
                {
                    ChangeRoleSelected();
                }
            }
        }

        private bool IsRoleAssigned(int roleId, List<RoleSet> roleSetList, int roleSetId)
        {
            if (roleSetList is null)
                return false;

            // Looks only at sets with the current role-set id and searches their
            // RelationshipsDiagram entries for the role id; if no set matches, the result is
            // false.
            return roleSetList
                .Where(r => r.Id == roleSetId)
                .SelectMany(rs => rs.RelationshipsDiagram!)
                .Any(x => x.RoleId == roleId);
        }
    }
}
