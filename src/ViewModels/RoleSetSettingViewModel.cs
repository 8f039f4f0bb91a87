/*
 * Keeps a fixed list of role-set rows in step with a Redux store and shows them to a WPF view in
 * pages of ten, alongside tally lock, stop, edit-mode, apply and clear controls. The constructor
 * builds the rows and fills the first page. It then subscribes to projections of the store with
 * DistinctUntilChanged, so each handler runs only when its projected values change. Store changes
 * flow into row contents, the active-row marker, page markers and enable flags, while user
 * commands dispatch actions back to the store. Editing moves through Unedit, Editing and Applying
 * states. A save dispatches only the save request while the machine is shut down or booting;
 * otherwise it also sends per-kind diffs against the EditingStartSetting lists.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using ReactiveStore = global::Redux.IStore<RoleSettingApp.Models.States.State>;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// State comes from two directions: store subscriptions set properties, and commands dispatch
    /// actions whose effects come back through those same subscriptions.
    /// </summary>
    public class RoleSetSettingViewModel : BindableBase
    {
        #region Fields
        // ページサイズ定数
        private const int PageSize = 10;

        // ストア
        private readonly ReactiveStore _store;
        /// <summary>
        /// Shows the OK/Cancel confirmation before saving on leaving edit mode and before clearing
        /// edits.
        /// </summary>
        private readonly IDialogService _dialogService;

        // ロールセットID選択状態
        private int _selectedRoleSetId = 1;
        private bool _canRoleSetControl;

        // タリーロック
        private bool _isTallyLockOn;
        /// <summary>
        /// Set only by UpdateMcoOperatorEnabled, and false while the machine is shut down or
        /// booting; it gates OnTallyLockChanged.
        /// </summary>
        private bool _canTallyLockChange;

        // 停止ボタン
        private bool _canStop;

        // ロールセット編集状態
        private bool _isEditModeOn;
        /// <summary>
        /// Holds the OR of the role-set, virtual-camera and role dirty flags, as computed in
        /// IsDirtyChanged.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Read directly by ApplyRequestChanged, so an apply request arriving from the store takes
        /// effect only while Apply is enabled.
        /// </summary>
        private bool _canApply;
        private bool _canClear;

        // ページネーション関連
        private int _currentPage = 1;
        /// <summary>
        /// This one instance is cleared and refilled by UpdatePageNumberItems rather than replaced,
        /// so bindings keep the same collection.
        /// </summary>
        private ObservableCollection<PageNumberItem> _pageNumberItems = new();
        /// <summary>
        /// Holds references to the same ObservableRoleSet objects as RoleSetList, so row updates
        /// show on the current page without rebuilding it.
        /// </summary>
        private ObservableCollection<ObservableRoleSet> _pagedRoleSetList = new();

        // コマンド
        private DelegateCommand<int?>? _onRoleSetSelectionChanged;
        private DelegateCommand<bool?>? _onTallyLockChanged;
        private DelegateCommand? _onStopButtonClicked;
        private DelegateCommand<bool?>? _onEditModeChanged;
        private DelegateCommand? _onApplyButtonClicked;
        private DelegateCommand? _onClearButtonClicked;
        private DelegateCommand? _nextPageCommand;
        private DelegateCommand? _prevPageCommand;
        private DelegateCommand<int?>? _goToPageCommand;

        #endregion

        #region Constructor
        /// <summary>
        /// Row ids are assigned by position, so the first row is 1, the second 2, and so on. Each
        /// row starts with an empty RoleSet that carries only its id; names and details arrive
        /// later through UpdateRoleSetList. The rows must exist before InitializePagination, which
        /// slices RoleSetList. The first subscription fires when the ApplyRequest value changes,
        /// and passes in the rest of the state read at that moment.
        /// </summary>
        public RoleSetSettingViewModel(ReactiveStore store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;

            // ロールセットリスト初期化
            RoleSetList =
            [.. Utils
                .CreateArrayByType<RoleSet>()
                .Select((v, i) => v = i + 1)
                .Select(id => new ObservableRoleSet
                {
                    Value = id,
                    RoleSet = new RoleSet { Id = id }
                })];

            // ページネーション初期化
            InitializePagination();

            // 状態変化を監視して処理
            _store.DistinctUntilChanged(state => new { request = state.RoleSetSettingState.ApplyRequest })
                .Subscribe(state => ApplyRequestChanged(
                    state.RoleSetSettingState.ApplyRequest,
                    state.McoState.Status,
                    state.RoleSetSettingState.EditingStartSetting,
                    state.VirtualCameraSettingState.EditingStartSetting,
                    state.RoleSettingState.EditingStartSetting,
                    state.RoleSetSettingState.RoleSetList,
                    state.VirtualCameraSettingState.VirtualCameraList,
                    state.RoleSettingState.RoleList));
            // Moves the active marker to the row whose id matches the active role set. Only status
            // and id are keyed, so list changes alone do not re-run it.
            _store.DistinctUntilChanged(state => new { status = state.McoState.Status, id = state.McoState.ActiveRoleSet.Id })
                .Subscribe(state => UpdateExecutingRoleSet(state.McoState.Status, state.McoState.ActiveRoleSet.Id));
            // Anonymous-type keys compare each member with its own Equals, so the lists here
            // compare by reference: a new list instance re-runs UpdateRoleSetList, but a list
            // changed in place does not. Because status and active id are part of the key, page
            // markers are also refreshed after the active role set changes.
            _store.DistinctUntilChanged(state => new
            {
                status = state.McoState.Status,
                id = state.McoState.ActiveRoleSet.Id,
                roleSets = state.RoleSetSettingState.RoleSetList,
                virtualCameras = state.VirtualCameraSettingState.VirtualCameraList,
                roles = state.RoleSettingState.RoleList
            })
            .Subscribe(state => UpdateRoleSetList(
                state.McoState.Status,
                state.McoState.ActiveRoleSet.Id,
                state.RoleSetSettingState.RoleSetList,
                state.VirtualCameraSettingState.VirtualCameraList,
                state.RoleSettingState.RoleList));
            // Machine lists are forwarded into the editing lists only in Unedit. The key holds
            // only the list, so a later return to Unedit does not re-run this handler by itself.
            _store.DistinctUntilChanged(state => new { value = state.McoState.RoleSets })
                .Subscribe(state => McoRoleSetsChanged(state.McoState.RoleSets, state.RoleSetSettingState.EditState));
            _store.DistinctUntilChanged(state => new { value = state.McoState.VirtualCameras })
                .Subscribe(state => McoVirtualCamerasChanged(state.McoState.VirtualCameras, state.RoleSetSettingState.EditState));
            _store.DistinctUntilChanged(state => new { value = state.McoState.Roles })
                .Subscribe(state => McoRolesChanged(state.McoState.Roles, state.RoleSetSettingState.EditState));
            // Recomputes the tally and stop enable flags when either machine status or edit state
            // changes; the handler itself uses only the status.
            _store.DistinctUntilChanged(state => new { mcoStatus = state.McoState.Status, editState = state.RoleSetSettingState.EditState })
                .Subscribe(state => UpdateMcoOperatorEnabled(state.McoState.Status));
            // Shows tally lock as on only when the machine is neither shut down nor booting and
            // the setting is On. A null Settings compares unequal to On, so it shows off.
            _store.DistinctUntilChanged(state => new { value = state.McoState.Settings?.TallyLock, mcoStatus = state.McoState.Status })
                .Subscribe(state =>
                IsTallyLockOn = (state.McoState.Status != MachineStatus.Shutdown && state.McoState.Status != MachineStatus.Booting)
                && state.McoState.Settings?.TallyLock == OnOff.On);
            // The key is a plain int, so the handler runs only when the role-set id in
            // RoleSettingState changes.
            _store.DistinctUntilChanged(state => state.RoleSettingState.RoleSetId)
                .Subscribe(state => RoleSetIdChanged(state.RoleSettingState.RoleSetId));
            // Three subscriptions, each keyed on one dirty flag, pass all three current flags to
            // IsDirtyChanged. The combined value is therefore recomputed whichever flag changes.
            _store.DistinctUntilChanged(state => new { value = state.RoleSetSettingState.IsDirty })
                .Subscribe(state => IsDirtyChanged(
                    state.RoleSetSettingState.IsDirty,
                    state.VirtualCameraSettingState.IsDirty,
                    state.RoleSettingState.IsDirty));

            _store.DistinctUntilChanged(state => new { value = state.VirtualCameraSettingState.IsDirty })
                .Subscribe(state => IsDirtyChanged(
                    state.RoleSetSettingState.IsDirty,
                    state.VirtualCameraSettingState.IsDirty,
                    state.RoleSettingState.IsDirty));
            _store.DistinctUntilChanged(state => new { value = state.RoleSettingState.IsDirty })
                .Subscribe(state => IsDirtyChanged(
                    state.RoleSetSettingState.IsDirty,
                    state.VirtualCameraSettingState.IsDirty,
                    state.RoleSettingState.IsDirty));
            // Only a false value has an effect; see IsSettingEditingChanged.
            _store.DistinctUntilChanged(state => new { settingEditing = state.ApplicationState.IsSettingEditing })
                .Subscribe(state => IsSettingEditingChanged(state.ApplicationState.IsSettingEditing));
        }
        #endregion

        #region Properties

        /// <summary>
        /// The full, fixed row list. Paging, TotalPages and page markers all read it, and
        /// NextPageCommand observes this property.
        /// </summary>
        public ObservableCollection<ObservableRoleSet> RoleSetList
        {
            get => _roleSetList;
            set => SetProperty(ref _roleSetList, value);
        }
        private ObservableCollection<ObservableRoleSet> _roleSetList = [];

        /// <summary>
        /// Set both by the selection command and from RoleSettingState.RoleSetId in the store.
        /// </summary>
        public int SelectedRoleSetId
        {
            get => _selectedRoleSetId;
            set => SetProperty(ref _selectedRoleSetId, value);
        }

        public bool CanRoleSetControl
        {
            get => _canRoleSetControl;
            set => SetProperty(ref _canRoleSetControl, value);
        }

        /// <summary>
        /// Driven only by the store subscription. TallyLockChanged dispatches a request but never
        /// sets this directly, so the toggle follows the confirmed machine setting.
        /// </summary>
        public bool IsTallyLockOn
        {
            get => _isTallyLockOn;
            set => SetProperty(ref _isTallyLockOn, value);
        }

        public bool CanTallyLockChange
        {
            get => _canTallyLockChange;
            set => SetProperty(ref _canTallyLockChange, value);
        }

        public bool CanStop
        {
            get => _canStop;
            set => SetProperty(ref _canStop, value);
        }

        /// <summary>
        /// Set on by ChangeEditMode and off by ChangeUneditMode, and also off when the app-wide
        /// editing flag goes false. A cancelled save prompt sets it back to on.
        /// </summary>
        public bool IsEditModeOn
        {
            get => _isEditModeOn;
            set => SetProperty(ref _isEditModeOn, value);
        }

        public bool IsDirty
        {
            get => _isDirty;
            set => SetProperty(ref _isDirty, value);
        }

        /// <summary>
        /// Becomes true only in edit mode through IsDirtyChanged; ChangeUneditMode and
        /// ChangeApplyingMode reset it.
        /// </summary>
        public bool CanApply
        {
            get => _canApply;
            set => SetProperty(ref _canApply, value);
        }

        public bool CanClear
        {
            get => _canClear;
            set => SetProperty(ref _canClear, value);
        }

        /// <summary>
        /// The setter rebuilds the page markers and the page slice on every assignment, even when
        /// the value is unchanged. It does no range check, so callers must keep the value between 1
        /// and TotalPages.
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // SetProperty returns true only when the value actually changed, so the extra
                // notification fires only then.
                if (SetProperty(ref _currentPage, value))
                {
                    // プロパティが変更されたときにページネーション表示を更新
                    RaisePropertyChanged(nameof(PagedRoleSetList));
                }

                // ページ情報とリストを更新
                UpdatePageNumberItems();
                UpdatePagedRoleSetList();
            }
        }

        public ObservableCollection<PageNumberItem> PageNumberItems
        {
            get => _pageNumberItems;
            set => SetProperty(ref _pageNumberItems, value);
        }

        /// <summary>
        /// Refilled in place by UpdatePagedRoleSetList; the setter is not used by this class.
        /// </summary>
        public ObservableCollection<ObservableRoleSet> PagedRoleSetList
        {
            get => _pagedRoleSetList;
            set => SetProperty(ref _pagedRoleSetList, value);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Has no CanExecute, so the user can select a row in any machine or edit state.
        /// </summary>
        public DelegateCommand<int?> OnRoleSetSelectionChanged
            => _onRoleSetSelectionChanged ??= new DelegateCommand<int?>(ChangeRoleSet);

        public DelegateCommand<bool?> OnTallyLockChanged
            => _onTallyLockChanged ??= new DelegateCommand<bool?>(TallyLockChanged, _ => CanTallyLockChange)
                .ObservesProperty(() => CanTallyLockChange);

        public DelegateCommand OnStopButtonClicked
            => _onStopButtonClicked ??= new DelegateCommand(StopButtonClicked, () => CanStop)
                .ObservesProperty(() => CanStop);

        public DelegateCommand<bool?> OnEditModeChanged
            => _onEditModeChanged ??= new DelegateCommand<bool?>(EditModeChanged);

        /// <summary>
        /// Reads the store at click time, so the save uses the lists as they are when the button is
        /// pressed.
        /// </summary>
        public DelegateCommand OnApplyButtonClicked
            => _onApplyButtonClicked ??= new DelegateCommand(
                () =>
                {
                    var st = _store.GetState();
                    ApplyButtonClicked(
                        st.McoState.Status,
                        st.RoleSetSettingState.EditingStartSetting,
                        st.VirtualCameraSettingState.EditingStartSetting,
                        st.RoleSettingState.EditingStartSetting,
                        st.RoleSetSettingState.RoleSetList,
                        st.VirtualCameraSettingState.VirtualCameraList,
                        st.RoleSettingState.RoleList);
                },
                () => CanApply)
            .ObservesProperty(() => CanApply);

        /// <summary>
        /// Passes the EditingStartSetting lists, the same baseline that ExecuteSaveSetting diffs
        /// against, as the values to restore.
        /// </summary>
        public DelegateCommand OnClearButtonClicked
            => _onClearButtonClicked ??= new DelegateCommand(
                () =>
                {
                    var st = _store.GetState();
                    ClearButtonClicked(
                        st.RoleSetSettingState.EditingStartSetting,
                        st.VirtualCameraSettingState.EditingStartSetting,
                        st.RoleSettingState.EditingStartSetting);
                },
                () => CanClear)
            .ObservesProperty(() => CanClear);

        /// <summary>
        /// Observes both CurrentPage and RoleSetList, so availability is re-evaluated after a page
        /// change or when the row list is replaced.
        /// </summary>
        public DelegateCommand NextPageCommand
            => _nextPageCommand ??= new DelegateCommand(NextPage, CanNextPage)
                .ObservesProperty(() => CurrentPage)
                .ObservesProperty(() => RoleSetList);

        public DelegateCommand PrevPageCommand
            => _prevPageCommand ??= new DelegateCommand(PrevPage, CanPrevPage)
                .ObservesProperty(() => CurrentPage);

        /// <summary>
        /// A null or out-of-range page is ignored. For example, with 3 pages, 0 or 4 does nothing,
        /// while 2 sets CurrentPage to 2.
        /// </summary>
        public DelegateCommand<int?> GoToPageCommand
            => _goToPageCommand ??= new DelegateCommand<int?>((page) =>
            {
                if (page.HasValue && page.Value >= 1 && page.Value <= TotalPages)
                {
                    CurrentPage = page.Value;
                }
            });

        /// <summary>
        /// Divides as double so the remainder rounds up: 0 rows give 0 pages, 10 give 1, and 11
        /// give 2.
        /// </summary>
        public int TotalPages => (int)Math.Ceiling(RoleSetList.Count / (double)PageSize);

        /// <summary>
        /// With zero pages, Range(1, 0) yields an empty sequence.
        /// </summary>
        public IEnumerable<int> PageNumbers => Enumerable.Range(1, TotalPages);
        #endregion

        #region Methods
        /// <summary>
        /// Marks the first row of page 1 as selected on the row only. SelectedRoleSetId already
        /// starts at 1, and no action is dispatched, so the store is not told of this selection.
        /// </summary>
        private void InitializePagination()
        {
            UpdatePageNumberItems();
            UpdatePagedRoleSetList();

            // 最初の項目を選択状態に
            if (PagedRoleSetList.Count > 0)
            {
                PagedRoleSetList[0].IsSelected = true;
            }

            // ビューに通知
            RaisePropertyChanged(nameof(PageNumberItems));
            // TotalPages is a computed property with no backing field, so the view is told about
            // it explicitly.
            RaisePropertyChanged(nameof(TotalPages));
        }

        /// <summary>
        /// For page i, the slice starts at row (i - 1) * 10, so page 3 covers rows 21 to 30. The
        /// page is flagged if any row in it shows the active marker. The current page is created
        /// disabled so it cannot be chosen again.
        /// </summary>
        private void UpdatePageNumberItems()
        {
            var total = TotalPages;

            PageNumberItems.Clear();

            // With zero pages the collection is left empty after the clear.
            if (total > 0)
            {
                for (var i = 1; i <= total; i++)
                {
                    // このページに有効にしているロールセットがあるかどうかをチェック
                    var hasActiveItem = RoleSetList
                        .Skip((i - 1) * PageSize)
                        .Take(PageSize)
                        .ToList()
                        .Any(item => item.IsVisibleActive);

                    // ページ番号項目を作成
                    PageNumberItems.Add(new PageNumberItem
                    {
                        // ページ番号はインデックス+1
                        PageNumber = i,

                        // 現在のページは無効（選択不可）
                        IsEnabled = i != CurrentPage,

                        // 現在のページを選択状態に
                        IsSelected = i == CurrentPage,

                        // このページに実行中のロールセットがあるかどうか
                        HasActiveItem = hasActiveItem
                    });
                }
            }
        }

        /// <summary>
        /// The value is a row id, not an index. Every row is re-marked, so at most the matching row
        /// stays selected. A null value deselects all rows and dispatches nothing.
        /// </summary>
        private void ChangeRoleSet(int? value)
        {
            foreach (var roleSet in RoleSetList)
            {
                roleSet.IsSelected = roleSet.Value == value;
            }

            if (value != null)
            {
                SelectedRoleSetId = value.Value;
                _store.Dispatch(new RoleSetChangedAction
                {
                    Value = value.Value,
                });
            }
        }

        /// <summary>
        /// Forwards a machine role-set list into the editing state only in Unedit and only when it
        /// is non-null, so updates during Editing or Applying are dropped.
        /// </summary>
        private void McoRoleSetsChanged(List<RoleSet> value, EditState state)
        {
            if (state == EditState.Unedit && value != null)
            {
                _store.Dispatch(new McoRoleSetsChangedAction
                {
                    RoleSetList = value
                });
            }
        }

        /// <summary>
        /// Same rule as McoRoleSetsChanged, for virtual cameras.
        /// </summary>
        private void McoVirtualCamerasChanged(List<VirtualCamera> value, EditState state)
        {
            if (state == EditState.Unedit && value != null)
            {
                _store.Dispatch(new McoVirtualCamerasChangedAction
                {
                    VirtualCameraList = value
                });
            }
        }

        /// <summary>
        /// Same rule as McoRoleSetsChanged, for roles.
        /// </summary>
        private void McoRolesChanged(List<Role> value, EditState state)
        {
            if (state == EditState.Unedit && value != null)
            {
                _store.Dispatch(new McoRolesChangedAction
                {
                    RoleList = value
                });
            }
        }

        /// <summary>
        /// While Running, all markers are cleared before the matching row is marked. Ids are unique
        /// by construction, so at most one row ends up active. In any other status every marker is
        /// cleared.
        /// </summary>
        private void UpdateExecutingRoleSet(MachineStatus status, int id)
        {
            if (status == MachineStatus.Running)
            {
                foreach (var roleSet in RoleSetList.Where(rs => rs.IsVisibleActive))
                {
                    roleSet.IsVisibleActive = false;
                }

                foreach (var roleSet in RoleSetList.Where(rs => rs.Value == id))
                {
                    roleSet.IsVisibleActive = true;
                }
            }
            else
            {
                RoleSetList
                    .ToList()
                    .ForEach(rs => rs.IsVisibleActive = false);
            }
        }

        /// <summary>
        /// True maps to On and false to Off; a null toggle value is ignored.
        /// </summary>
        private void TallyLockChanged(bool? state)
        {
            if (state != null)
            {
                _store.Dispatch(new UpdateMcoSettingsTallyLockRequestedAction
                {
                    TallyLock = state == true ? OnOff.On : OnOff.Off
                });
            }
        }

        /// <summary>
        /// Dispatches the stop request immediately with no confirmation; availability depends only
        /// on CanStop.
        /// </summary>
        private void StopButtonClicked()
        {
            _store.Dispatch(new McoStopRequestedAction());
        }

        /// <summary>
        /// Turning edit mode on always takes effect at once. Turning it off with unsaved changes
        /// asks for confirmation. OK saves and then leaves edit mode, while Cancel puts the toggle
        /// back on. Without changes the panel leaves edit mode straight away.
        /// </summary>
        private void EditModeChanged(bool? state)
        {
            if (state != null)
            {
                if (state == true)
                {
                    ChangeEditMode();
                }
                else
                {
                    if (IsDirty)
                    {
                        _dialogService.ShowDialog(
                            "MessageDialog",
                            new DialogParameters
                            {
                                { "message", Properties.Resources.msg_confirmSave },
                                { "message-type", MessageType.Confirm },
                                { "button-type", MessageButtonType.OkCancel }
                            },
                            dr =>
                            {
                                // The store is read again inside the callback, so the save uses
                                // the lists as they are when the user answers.
                                var state = _store.GetState();
                                if (dr.Result == ButtonResult.OK)
                                {
                                    // While shut down or booting, only the save request is sent:
                                    // no diff requests and no Applying state.
                                    if (state.McoState.Status == MachineStatus.Shutdown ||
                                        state.McoState.Status == MachineStatus.Booting)
                                    {
                                        _store.Dispatch(new RoleSetSettingSaveRequestedAction
                                        {
                                            RoleSetList = state.RoleSetSettingState.RoleSetList,
                                            VirtualCameraList = state.VirtualCameraSettingState.VirtualCameraList,
                                            RoleList = state.RoleSettingState.RoleList
                                        });
                                    }
                                    else
                                    {
                                        ExecuteSaveSetting(
                                            state.RoleSetSettingState.EditingStartSetting,
                                            state.VirtualCameraSettingState.EditingStartSetting,
                                            state.RoleSettingState.EditingStartSetting,
                                            state.RoleSetSettingState.RoleSetList,
                                            state.VirtualCameraSettingState.VirtualCameraList,
                                            state.RoleSettingState.RoleList);
                                    }
                                    // Runs after either branch. ExecuteSaveSetting ends in
                                    // Editing, so on a running machine the states pass through
                                    // Applying and Editing before reaching Unedit here.
                                    ChangeUneditMode();
                                }
                                else
                                {
                                    // Cancel restores only the toggle; the store's edit state is
                                    // left unchanged because ChangeUneditMode is not called.
                                    IsEditModeOn = true;
                                }
                            });
                    }
                    else
                    {
                        ChangeUneditMode();
                    }
                }
            }
        }

        /// <summary>
        /// Store-driven apply. Because the subscription keys on the request value, a repeat of the
        /// same value does not fire. A value of 0 or less, or a disabled Apply, does nothing.
        /// Otherwise it saves with the same branching as the edit-off prompt and then leaves edit
        /// mode.
        /// </summary>
        private void ApplyRequestChanged(
            int request,
            MachineStatus status,
            List<RoleSet> editingStartRoleSetList,
            List<VirtualCamera> editingStartVirtualCameraList,
            List<Role> editingStartRoleList,
            List<RoleSet> roleSetList,
            List<VirtualCamera> virtualCameraList,
            List<Role> roleList)
        {
            if (request > 0 && _canApply)
            {
                if (status == MachineStatus.Shutdown || status == MachineStatus.Booting)
                {
                    _store.Dispatch(new RoleSetSettingSaveRequestedAction
                    {
                        RoleSetList = roleSetList,
                        VirtualCameraList = virtualCameraList,
                        RoleList = roleList
                    });
                }
                else
                {
                    ExecuteSaveSetting(
                        editingStartRoleSetList,
                        editingStartVirtualCameraList,
                        editingStartRoleList,
                        roleSetList,
                        virtualCameraList,
                        roleList);
                }

                ChangeUneditMode();
            }
        }

        /// <summary>
        /// Uses the same save branching as ApplyRequestChanged, but ends with ChangeEditMode, so
        /// the panel stays in edit mode after applying from the button.
        /// </summary>
        private void ApplyButtonClicked(
            MachineStatus status,
            List<RoleSet> editingStartRoleSetList,
            List<VirtualCamera> editingStartVirtualCameraList,
            List<Role> editingStartRoleList,
            List<RoleSet> roleSetList,
            List<VirtualCamera> virtualCameraList,
            List<Role> roleList)
        {
            if (status == MachineStatus.Shutdown || status == MachineStatus.Booting)
            {
                _store.Dispatch(new RoleSetSettingSaveRequestedAction
                {
                    RoleSetList = roleSetList,
                    VirtualCameraList = virtualCameraList,
                    RoleList = roleList,
                });
            }
            else
            {
                ExecuteSaveSetting(editingStartRoleSetList,
                    editingStartVirtualCameraList,
                    editingStartRoleList,
                    roleSetList,
                    virtualCameraList,
                    roleList);
            }

            ChangeEditMode();
        }

        /// <summary>
        /// The sequence is: enter Applying, which disables Apply and Clear; dispatch the save with
        /// the full lists; then, for each kind, diff the baseline against the current list. An
        /// update request is sent only when the diff has modified or removed entries. The method
        /// finishes back in Editing.
        /// </summary>
        private void ExecuteSaveSetting(
            List<RoleSet> editingStartRoleSetList,
            List<VirtualCamera> editingStartVirtualCameraList,
            List<Role> editingStartRoleList,
            List<RoleSet> roleSetList,
            List<VirtualCamera> virtualCameraList,
            List<Role> roleList)
        {
            ChangeApplyingMode();

            _store.Dispatch(new RoleSetSettingSaveRequestedAction
            {
                RoleSetList = roleSetList,
                VirtualCameraList = virtualCameraList,
                RoleList = roleList,
            });

            // For example, when the role-set lists yield no modified or removed entries, no
            // role-set update request is sent, even if the other kinds send theirs.
            var roleSetDiff = Utils.DiffItems(editingStartRoleSetList, roleSetList);
            if (roleSetDiff.modify.Count > 0 || roleSetDiff.remove.Count > 0)
            {
                _store.Dispatch(new UpdateRoleSetsRequestedAction
                {
                    ModifyList = roleSetDiff.modify,
                    RemoveList = roleSetDiff.remove
                });
            }

            var virtualCamerasDiff = Utils.DiffItems(editingStartVirtualCameraList, virtualCameraList);
            if (virtualCamerasDiff.modify.Count > 0 || virtualCamerasDiff.remove.Count > 0)
            {
                _store.Dispatch(new UpdateVirtualCamerasRequestedAction
                {
                    ModifyList = virtualCamerasDiff.modify,
                    RemoveList = virtualCamerasDiff.remove
                });
            }

            var rolesDiff = Utils.DiffItems(editingStartRoleList, roleList);
            if (rolesDiff.modify.Count > 0 || rolesDiff.remove.Count > 0)
            {
                _store.Dispatch(new UpdateRolesRequestedAction
                {
                    ModifyList = rolesDiff.modify,
                    RemoveList = rolesDiff.remove
                });
            }

            ChangeEditMode();
        }

        /// <summary>
        /// Overwrites the editing lists with the given lists through the same actions used for
        /// machine updates. It does not change the edit state, so the panel stays in edit mode.
        /// </summary>
        private void ClearEditing(List<RoleSet> roleSets, List<VirtualCamera> virtualCameras, List<Role> roles)
        {
            _store.Dispatch(new McoRoleSetsChangedAction { RoleSetList = roleSets });
            _store.Dispatch(new McoVirtualCamerasChangedAction { VirtualCameraList = virtualCameras });
            _store.Dispatch(new McoRolesChangedAction { RoleList = roles });
        }

        /// <summary>
        /// Only OK restores the baseline lists; Cancel leaves the edits untouched.
        /// </summary>
        private void ClearButtonClicked(
            List<RoleSet> orgRoleSets,
            List<VirtualCamera> orgVirtualCameras,
            List<Role> orgRoles)
        {
            _dialogService.ShowDialog(
                "MessageDialog",
                new DialogParameters
                {
                    { "message", Properties.Resources.msg_confirmClear },
                    { "message-type", MessageType.Confirm },
                    { "button-type", MessageButtonType.OkCancel }
                },
                res =>
                {
                    if (res.Result == ButtonResult.OK)
                    {
                        ClearEditing(orgRoleSets, orgVirtualCameras, orgRoles);
                    }
                });
        }

        /// <summary>
        /// Sets the local toggle, the role-set edit state and the app-wide editing flag together,
        /// so all three agree.
        /// </summary>
        private void ChangeEditMode()
        {
            IsEditModeOn = true;
            _store.Dispatch(new RoleSetSettingEditingStateChangedAction { Value = EditState.Editing });
            _store.Dispatch(new SettingEditingChangedAction { IsEditing = true });
        }

        /// <summary>
        /// Unedit lets later machine list updates reach the editing lists again. The false app-wide
        /// flag also comes back through IsSettingEditingChanged.
        /// </summary>
        private void ChangeUneditMode()
        {
            IsEditModeOn = false;
            CanApply = false;
            CanClear = false;
            _store.Dispatch(new RoleSetSettingEditingStateChangedAction { Value = EditState.Unedit });
            _store.Dispatch(new SettingEditingChangedAction { IsEditing = false });
        }

        /// <summary>
        /// Changes only the role-set edit state; the app-wide editing flag and the toggle are left
        /// as they are.
        /// </summary>
        private void ChangeApplyingMode()
        {
            CanApply = false;
            CanClear = false;
            _store.Dispatch(new RoleSetSettingEditingStateChangedAction { Value = EditState.Applying });
        }

        /// <summary>
        /// Does no bound check of its own; it relies on CanNextPage gating the command.
        /// </summary>
        private void NextPage()
        {
            CurrentPage++;
        }

        /// <summary>
        /// With 25 rows, page 2 gives 20 &lt; 25, which is true; page 3 gives 30 &lt; 25, which is
        /// false.
        /// </summary>
        private bool CanNextPage()
        {
            return CurrentPage * PageSize < RoleSetList.Count;
        }

        private void PrevPage()
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        private bool CanPrevPage()
        {
            return CurrentPage > 1;
        }

        /// <summary>
        /// If any of the three lists is null, no row is updated, but the page markers are still
        /// rebuilt. Each row looks up its role set by id. A missing entry becomes a placeholder
        /// carrying that id, and an empty name shows the notSet resource. SingleOrDefault throws if
        /// two entries share one id.
        /// </summary>
        private void UpdateRoleSetList(
            MachineStatus status,
            int activeRoleSet,
            List<RoleSet> roleSetList,
            List<VirtualCamera> virtualCameraList,
            List<Role> roleList)
        {
            if (roleSetList != null && virtualCameraList != null && roleList != null)
            {
                foreach (var ors in RoleSetList)
                {
                    // ObservableRoleSetに基づいてロールセットを見つける
                    var rs = !ors.Value.HasValue
                        ? new RoleSet()
                        : roleSetList.SingleOrDefault(rs => rs.Id == ors.Value.Value);

                    // roleSetが見つからない場合は新しいRoleSetを作成
                    if (rs == null)
                    {
                        // This branch runs only when the row has a Value, since rows without one
                        // already got a new RoleSet, so reading Value.Value here does not fail.
                        rs = new RoleSet();
                        rs.Id = ors.Value.Value;
                    }

                    // ここでロールセット名を更新
                    ors.RoleSetName = string.IsNullOrEmpty(rs.Name) ? Properties.Resources.notSet : rs.Name;

                    // その他のUI関連の更新
                    ors.UpdateItem(status, activeRoleSet, rs, virtualCameraList, roleList);
                }
            }

            // ページネーション情報を更新
            UpdatePageNumberItems();
        }

        /// <summary>
        /// For example, Idle allows a tally change but not stop, Running allows both, and Shutdown
        /// or Booting allow neither.
        /// </summary>
        private void UpdateMcoOperatorEnabled(MachineStatus status)
        {
            var shutdown = status == MachineStatus.Shutdown || status == MachineStatus.Booting;

            CanTallyLockChange = !shutdown;
            CanStop = !shutdown && status != MachineStatus.Idle;
        }

        private void RoleSetIdChanged(int roleSetId)
        {
            SelectedRoleSetId = roleSetId;
        }

        /// <summary>
        /// Outside edit mode IsDirty is still updated, but Apply and Clear keep their values.
        /// Entering edit mode does not call this method, so Apply and Clear turn on at the next
        /// change of a dirty flag.
        /// </summary>
        private void IsDirtyChanged(
            bool roleSetSettingStateIsDirty,
            bool virtualCameraSettingStateIsDirty,
            bool roleSettingStateIsDirty)
        {
            var isDirty = roleSetSettingStateIsDirty || virtualCameraSettingStateIsDirty || roleSettingStateIsDirty;

            IsDirty = isDirty;

            if (IsEditModeOn)
            {
                CanApply = IsDirty;
                CanClear = IsDirty;
            }
        }

        /// <summary>
        /// A true value is ignored; only the switch to not-editing is mirrored onto the toggle.
        /// </summary>
        private void IsSettingEditingChanged(bool settingEditing)
        {
            if (!settingEditing)
            {
                IsEditModeOn = false;
            }
        }

        /// <summary>
        /// Takes rows from (CurrentPage - 1) * 10 onward, up to 10 of them. Page 2 shows rows 11 to
        /// 20, and a page past the end yields an empty list.
        /// </summary>
        private void UpdatePagedRoleSetList()
        {
            // 現在のページに表示する項目を取得
            var pageList = RoleSetList
                .Skip((CurrentPage - 1) * PageSize)
                .Take(PageSize)
                .ToList();

            // リストをクリアして新しい項目を追加
            PagedRoleSetList.Clear();
            foreach (var item in pageList)
            {
                PagedRoleSetList.Add(item);
            }

            // PagedRoleSetListの変更を通知
            RaisePropertyChanged(nameof(PagedRoleSetList));
        }
        #endregion
    }
}
