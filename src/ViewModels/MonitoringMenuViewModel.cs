/*
 * Drives a paged menu of fifty role sets, ten per page, from a Redux store. The constructor
 * subscribes to slices of the store state: the active role set id, the machine status, the tally
 * lock settings, and the current page together with the role set list. Each subscription updates
 * bindable properties such as page numbers, names, selection flags and button enablement. User
 * commands only dispatch actions back to the store. Page changes reach the view through the page
 * subscription, which rebuilds the numbers, selection and names from the page start held in
 * `_currentStartNumber`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// モニタリングメニューの状態を管理するViewModelクラスです。
/// </summary>
public class MonitoringMenuViewModel : BindableBase
{
    /// <summary>
    /// Sets the size of every per-page list. The three ten-entry lists below must keep this length.
    /// </summary>
    private const int _pageNumbersCount = 10;
    private const int _maxNumbersCount = 50;

    private readonly IStore<State> _store;
    private int _roleSetNumber = 1;
    /// <summary>
    /// Holds the first role set number of the shown page and is always one of the `StartNumberList`
    /// entries. Every page calculation reads it.
    /// </summary>
    private int _currentStartNumber = 1;
    private bool _canPreviousPage;
    private bool _canNextPage;
    private bool _canPageSelect;
    private bool _canStop;
    private bool _isTallyLockOn;
    private bool _canTallyLockChange;
    private List<int> _roleSetNumbers = new List<int>()
    {
        1, 2, 3, 4, 5, 6, 7, 8, 9, 10
    };
    private List<string> _roleSetNames = new List<string>
    {
        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty
    };
    /// <summary>
    /// Before any status arrives, the first entry shows as selected. The first status update
    /// replaces this list.
    /// </summary>
    private List<bool> _roleSetSelectList = new List<bool>
    {
        true, false, false, false, false,
        false, false, false, false, false
    };
    private DelegateCommand? _onPreviousButtonClicked;
    private DelegateCommand? _onNextButtonClicked;
    private DelegateCommand<string>? _onRoleSetButtonClicked;
    private DelegateCommand<bool?>? _onTallyLockChanged;
    private DelegateCommand<TallyLockMode?>? _onSystemTallyLockModeChanged;
    private TallyLockMode _systemTallyLockMode;
    private DelegateCommand? _onStopButtonClicked;

    /// <summary>
    /// モニタリングメニューViewModelを初期化します。
    /// </summary>
    /// <param name="store">状態ストア</param>
    public MonitoringMenuViewModel(IStore<State> store)
    {
        _store = store;

        // Fires only when the active role set id changes. It moves the menu to the page that
        // contains that set.
        _store
            .DistinctUntilChanged(state => state.McoState.ActiveRoleSet.Id)
            .Subscribe(state =>
            {
                RoleSetIdChanged(state.McoState.ActiveRoleSet.Id);
            })
        ;

        _store
            .DistinctUntilChanged(state => state.McoState.Status)
            .Subscribe(state =>
            {
                McoStateStatusChanged(state.McoState.Status);
            });

        // Settings may be null, so the key is null, and the tally lock reads as off.
        _store
            .DistinctUntilChanged(state => state.McoState.Settings?.TallyLock)
            .Subscribe(state =>
            {
                IsTallyLockOn = state.McoState.Settings?.TallyLock == OnOff.On;
            })
        ;

        _store
            .DistinctUntilChanged(state => state.McoState.Settings?.TallyLockMode)
            .Subscribe(state =>
            {
                // With no settings, the mode falls back to
                // `SystemTallyLockModeDefaults.DefaultValue` rather than the enum's zero value.
                SystemTallyLockMode = state.McoState.Settings?.TallyLockMode ?? SystemTallyLockModeDefaults.DefaultValue;
            })
        ;

        // The tuple compares the role set list by reference. A new list instance triggers a
        // rebuild, but a change made inside the same list does not.
        _store
            .DistinctUntilChanged(state => (state.ApplicationState.CurrentMonitoringMenuPage, state.RoleSetSettingState.RoleSetList))
            .Subscribe(state =>
            {
                MenuPageChanged(
                    state.ApplicationState.CurrentMonitoringMenuPage,
                    state.McoState.Status,
                    state.RoleSetSettingState.RoleSetList
                );
            });

            // Lists every value of `TallyLockMode` in declaration order, wrapped for binding.
            SystemTallyLockModeList = new ObservableCollection<ObservableTallyLockMode>(
                Enum.GetValues(typeof(TallyLockMode))
                    .Cast<TallyLockMode>()
                    .Select(mode => new ObservableTallyLockMode { Value = mode })
            );
    }

    /// <summary>
    /// ロールセット番号一覧を取得または設定します。
    /// </summary>
    public List<int> RoleSetNumbers
    {
        get { return _roleSetNumbers; }
        set { SetProperty(ref _roleSetNumbers, value); }
    }

    /// <summary>
    /// ロールセット名一覧を取得または設定します。
    /// </summary>
    public List<string> RoleSetNames
    {
        get { return _roleSetNames; }
        set { SetProperty(ref _roleSetNames, value); }
    }

    /// <summary>
    /// ロールセット選択状態一覧を取得または設定します。
    /// </summary>
    public List<bool> RoleSetSelectList
    {
        get { return _roleSetSelectList; }
        set { SetProperty(ref _roleSetSelectList, value); }
    }

    /// <summary>
    /// 現在選択中のロールセット番号を取得または設定します。
    /// </summary>
    public int RoleSetNumber
    {
        get { return _roleSetNumber; }
        set 
        { 
            // Changing the number also recomputes paging and selection, using the status read
            // directly from the store. The selection highlight therefore follows it at once.
            SetProperty(ref _roleSetNumber, value);
            UpdateCanPrevioutNextClick(_store.GetState().McoState.Status);
            UpdatePageSelectList(_store.GetState().McoState.Status);
        }
    }

    /// <summary>
    /// 次ページボタンが有効かどうかを取得または設定します。
    /// </summary>
    public bool CanNextPage
    {
        get { return _canNextPage; }
        set { SetProperty(ref _canNextPage, value); }
    }

    /// <summary>
    /// 前ページボタンが有効かどうかを取得または設定します。
    /// </summary>
    public bool CanPreviousPage
    {
        get { return _canPreviousPage; }
        set { SetProperty(ref _canPreviousPage, value); }
    }

    /// <summary>
    /// ページ選択が有効かどうかを取得または設定します。
    /// </summary>
    public bool CanPageSelect
    {
        get { return _canPageSelect; }
        set { SetProperty(ref _canPageSelect, value); }
    }

    /// <summary>
    /// 停止ボタンが有効かどうかを取得または設定します。
    /// </summary>
    public bool CanStop
    {
        get { return _canStop; }
        set { SetProperty(ref _canStop, value); }
    }

    /// <summary>
    /// タリーロックが変更可能かどうかを取得または設定します。
    /// </summary>
    public bool CanTallyLockChange
    {
        get { return _canTallyLockChange; }
        set { SetProperty(ref _canTallyLockChange, value); }
    }

    /// <summary>
    /// タリーロックが有効かどうかを取得または設定します。
    /// </summary>
    public bool IsTallyLockOn
    {
        get { return _isTallyLockOn; }
        set { SetProperty(ref _isTallyLockOn, value); }
    }

    public ObservableCollection<ObservableTallyLockMode> SystemTallyLockModeList { get; }

    /// <summary>
    /// Tallyのロックモードを取得または設定します。
    /// </summary>
    public TallyLockMode SystemTallyLockMode
    {
        get { return _systemTallyLockMode; }
        set { SetProperty(ref _systemTallyLockMode, value); }
    }

    /// <summary>
    /// 前ページボタンクリック時のコマンドを取得します。
    /// </summary>
    public DelegateCommand OnPreviousButtonClicked => _onPreviousButtonClicked ?? (_onPreviousButtonClicked = new DelegateCommand(PreviousePageClicked, () => CanPreviousPage)
        .ObservesProperty(() => CanPreviousPage));

    /// <summary>
    /// 次ページボタンクリック時のコマンドを取得します。
    /// </summary>
    public DelegateCommand OnNextButtonClicked => _onNextButtonClicked ?? (_onNextButtonClicked = new DelegateCommand(NextPageClicked, () => CanNextPage)
        .ObservesProperty(() => CanNextPage));

    /// <summary>
    /// ロールセットボタンクリック時のコマンドを取得します。
    /// </summary>
    public DelegateCommand<string> OnRoleSetButtonClicked => _onRoleSetButtonClicked ?? (_onRoleSetButtonClicked = new DelegateCommand<string>(UpdateRoleSetNumber));

    public DelegateCommand<bool?> OnTallyLockChanged => _onTallyLockChanged ?? (_onTallyLockChanged = new DelegateCommand<bool?>(value => TallyLockChanged(value), _ => CanTallyLockChange)
        .ObservesProperty(() => CanTallyLockChange));

    /// <summary>
    /// Has no can-execute guard. A null parameter is sent as the default mode.
    /// </summary>
    public DelegateCommand<TallyLockMode?> OnSystemTallyLockModeChanged => _onSystemTallyLockModeChanged ?? (_onSystemTallyLockModeChanged = new DelegateCommand<TallyLockMode?>(value => SystemTallyLockModeChanged(value ?? SystemTallyLockModeDefaults.DefaultValue)));

    public DelegateCommand OnStopButtonClicked => _onStopButtonClicked ?? (_onStopButtonClicked = new DelegateCommand(StopButtonClicked, () => CanStop)
        .ObservesProperty(() => CanStop));

    /// <summary>
    /// 前ページボタンクリック時の処理を行います。
    /// </summary>
    private void PreviousePageClicked()
    {
        // Finds the page whose start is ten below the current one. For example, with a start of 21
        // it finds 11 at index 1 and dispatches page 2. At the first page the index would be -1,
        // and `CanPreviousPage` keeps the command from running there.
        _store.Dispatch(new MonitoringPageChangedAction
        {
            PageNumber = StartNumberList.FindIndex(value => value == _currentStartNumber - _pageNumbersCount) + 1,
        });
    }

    /// <summary>
    /// 次ページボタンクリック時の処理を行います。
    /// </summary>
    private void NextPageClicked()
    {
        _store.Dispatch(new MonitoringPageChangedAction
        {
            PageNumber = StartNumberList.FindIndex(value => value == _currentStartNumber + _pageNumbersCount) + 1,
        });
    }

    /// <summary>
    /// ページ番号を更新します。
    /// </summary>
    private void UpdatePageNumber()
    {
        // Converts the current start into a one-based page number. For example, start 21 gives
        // index 2, which is page 3.
        _store.Dispatch(new MonitoringPageChangedAction
        {
            PageNumber = StartNumberList.FindIndex(value => value == _currentStartNumber) + 1,
        });
    }

    /// <summary>
    /// 前ページ・次ページボタンの有効状態を更新します。
    /// </summary>
    /// <param name="status">システムの状態</param>
    private void UpdateCanPrevioutNextClick(MachineStatus status)
    {
        // While the status is `Unknown` or `Booting`, both paging buttons are disabled regardless
        // of position.
        var isBusy = status == MachineStatus.Unknown || status == MachineStatus.Booting;
        CanPreviousPage = _currentStartNumber > _pageNumbersCount && !isBusy;
        // Next is allowed while the start is at most 40, so the last page, which starts at 41, has
        // no next.
        CanNextPage = _currentStartNumber <= (_maxNumbersCount - _pageNumbersCount) && !isBusy;
    }

    /// <summary>
    /// ロールセット番号を更新します。
    /// </summary>
    /// <param name="selectNumber">ページ先頭からの位置を表す文字列</param>
    private void UpdateRoleSetNumber(string selectNumber)
    {
        int selectedNumber;
        // The parameter is an offset from the page start, not the number itself. On the page
        // starting at 21, "3" selects 24. Text that is not a number is ignored.
        if (int.TryParse(selectNumber, out selectedNumber))
        {
            // Sets the number locally first so the highlight moves before the store reacts. It
            // then asks the store to switch the active set.
            RoleSetNumber = selectedNumber + _currentStartNumber;
            _store.Dispatch(new MonitoringRoleSetChangedAction
            {
                Value = selectedNumber + _currentStartNumber,
            });
        }
    }

    /// <summary>
    /// ロールセットIDが変更された時の処理を行います。
    /// </summary>
    /// <param name="roleSetId">ロールセットのID</param>
    private void RoleSetIdChanged(int roleSetId)
    {
        // Zero or negative ids leave the page unchanged.
        if (roleSetId > 0)
        {
            // Maps an id to its page start. For id 23, (23 − 1) / 10 = 2.2, floored to 2, which
            // gives start 21. The mapping covers ids 1 through 50.
            _currentStartNumber = StartNumberList[(int)Math.Floor((roleSetId - 1) / (double)_pageNumbersCount)];
            CreateNumbers();
            RoleSetNumber = roleSetId;
            // Dispatches the matching page so the stored page agrees with the page now shown.
            UpdatePageNumber();
        }
    }

    /// <summary>
    /// ロールセット番号一覧を作成します。
    /// </summary>
    private void CreateNumbers()
    {
        List<int> numbers = new List<int>();
        for (int i = 0; i < _pageNumbersCount; i++)
        {
            numbers.Add(_currentStartNumber + i);
        }

        RoleSetNumbers = numbers;
    }

    /// <summary>
    /// 選択状態一覧を更新します。
    /// </summary>
    /// <param name="status">システムの状態</param>
    private void UpdatePageSelectList(MachineStatus status)
    {
        // Only a running system marks the active number. Any other status clears every flag but
        // keeps the list length.
        RoleSetSelectList = status == MachineStatus.Running ?
            RoleSetNumbers.Select(p => p == _roleSetNumber).ToList() :
            RoleSetSelectList.Select(p => false).ToList();
    }

    /// <summary>
    /// システムの状態が変更された時の処理を行います。
    /// </summary>
    /// <param name="status">システムの状態</param>
    private void McoStateStatusChanged(MachineStatus status)
    {
        var isBusy = status == MachineStatus.Unknown || status == MachineStatus.Booting;
        UpdateCanPrevioutNextClick(status);
        // Page selection and tally lock changes share the same busy rule. Stop is allowed only
        // while running.
        CanPageSelect = CanTallyLockChange = !isBusy;
        CanStop = status == MachineStatus.Running;

        UpdatePageSelectList(status);
    }

    /// <summary>
    /// 停止ボタンクリック時の処理を行います。
    /// </summary>
    private void StopButtonClicked()
    {
        _store.Dispatch(new McoStopRequestedAction());
    }

    private void TallyLockChanged(bool? state)
    {
        if (state != null)
        {
            _store.Dispatch(new UpdateMcoSettingsTallyLockRequestedAction
            {
                TallyLock = state.HasValue ? state.Value ? OnOff.On: OnOff.Off: OnOff.Off
            });
        }
    }

    private void SystemTallyLockModeChanged(TallyLockMode mode)
    {
        _store.Dispatch(new UpdateSystemTallyLockModeRequestedAction
        {
            TallyLockMode = mode
        });
    }

    /// <summary>
    /// メニューのページまたはロールセット一覧が変更された時の処理を行います。
    /// </summary>
    /// <param name="pageNum">ページ番号</param>
    /// <param name="status">システムの状態</param>
    /// <param name="roleSets">ロールセット一覧</param>
    private void MenuPageChanged(int pageNum, MachineStatus status, List<RoleSet> roleSets)
    {
        // `pageNum` is one-based and must be 1 to 5 to index the five page starts.
        _currentStartNumber = StartNumberList[pageNum - 1];
        CreateNumbers();
        UpdateCanPrevioutNextClick(status);
        UpdatePageSelectList(status);

        // A null list is treated as empty. Duplicate ids would make `ToDictionary` throw.
        var roleSetDict = roleSets?.ToDictionary(r => r.Id) ?? new();

        RoleSetNames = Enumerable.Range(_currentStartNumber, _pageNumbersCount)
            .Select(id =>
            {
                // Ids with no role set show as blank. Role sets that exist but have an empty or
                // whitespace name show the `notSet` resource text instead.
                if (!roleSetDict.TryGetValue(id, out var roleSet))
                {
                    return string.Empty;
                }
                var name = roleSet?.Name;
                return string.IsNullOrWhiteSpace(name) ? Properties.Resources.notSet : name;
            })
            .ToList();
    }

    /// <summary>
    /// 各ページの先頭番号一覧です。
    /// </summary>
    private static readonly List<int> StartNumberList = new List<int>
    {
        1, 11, 21, 31, 41
    };
}
