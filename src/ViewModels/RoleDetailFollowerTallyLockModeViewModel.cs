/*
 * Offers the follower's duplicate-lock mode as a list made of one null entry plus one entry per
 * TallyLockMode member, each built with the system-wide mode. Besides the update-key handling for
 * the selected role, the constructor subscribes to the store for the system mode. It rebuilds the
 * list whenever that mode changes, keeping the selected Current value across the rebuild. Choosing
 * an entry dispatches the chosen nullable mode for the current role.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using State = RoleSettingApp.Models.States.State;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// 役職設定画面 - フォロワー詳細設定 - 重複対策
/// </summary>
public class RoleDetailFollowerTallyLockModeViewModel : RoleDetailSettingsItemBase
{
    /// <summary>
    /// Null when the role has no follower or its follower mode is null; the list's first entry is
    /// built with null.
    /// </summary>
    private TallyLockMode? _current;

    /// <summary>
    /// システム側の重複対策モード
    /// </summary>
    private TallyLockMode _systemTallyLockMode;

    private bool _canChange;
    private DelegateCommand<TallyLockMode?>? _onTallyLockModeChanged;
    private ObservableCollection<ObservableRoleTallyLockMode> _roleTallyLockModeList = new();

    public RoleDetailFollowerTallyLockModeViewModel(IStore<State> store) : base(store)
    {
        // This subscription reads only the system settings, so a change there refreshes the list
        // even when the selected role is unchanged.
        store.Subscribe(state => { UpdateSystemTallyLockMode(state.McoState.Settings.TallyLockMode); });
    }

    public TallyLockMode? Current
    {
        get => _current;
        set => SetProperty(ref _current, value);
    }

    public ObservableCollection<ObservableRoleTallyLockMode> RoleTallyLockModeList
    {
        get => _roleTallyLockModeList;
        set => SetProperty(ref _roleTallyLockModeList, value);
    }

    /// <summary>
    /// 有効状態
    /// </summary>
    public bool CanChange
    {
        get => _canChange;
        set => SetProperty(ref _canChange, value);
    }

    /// <summary>
    /// 重複対策変更時のイベント
    /// </summary>
    public DelegateCommand<TallyLockMode?> OnRoleTallyLockModeChanged =>
        _onTallyLockModeChanged ??=
            new DelegateCommand<TallyLockMode?>(value => { ChangeTallyLockMode(value); }, _ => CanChange);


    /// <summary>
    /// 更新キーを取得する
    /// </summary>
    /// <param name="state"> 状態 </param>
    /// <returns>フォロワーの重複対策, 選択中の役職のID</returns>
    protected override object GetItemUpdateKey(State state)
    {
        return (state.RoleDetailSettingState.RoleRowSelected.Follower?.TallyLockMode,
            state.RoleDetailSettingState.RoleRowSelected.Id);
    }

    /// <summary>
    /// ストアの購読を開始する前に初期化を行う
    /// </summary>
    protected override void InitializeBeforeSubscribing()
    {
        // Cleared before the list is built, so no selection is carried over from earlier data.
        Current = null;
        RoleTallyLockModeList = GetRoleTallyLockModeList();
    }
        
    /// <summary>
    /// 項目を反映する
    /// </summary>
    /// <param name="value">役職情報</param>
    protected override void UpdateItem(Role value)
    {
        Current = value.Follower?.TallyLockMode;

        // Editable only for roles whose post is Follower, whatever their current mode.
        CanChange = value.Post is RolePost.Follower;
    }

    /// <summary>
    /// システムの重複対策を更新する
    /// </summary>
    /// <param name="newValue">新しい値</param>
    /// <remarks>
    /// リストを作り直すため、先に現在の値を保持して、作り直した後に設定する
    /// </remarks>
    private void UpdateSystemTallyLockMode(TallyLockMode newValue)
    {
        // The field starts at the enum's default value, so a first system value equal to that
        // default leaves the list from InitializeBeforeSubscribing in place.
        if (_systemTallyLockMode == newValue)
        {
            return;
        }
            
        _systemTallyLockMode = newValue;

        // Current is saved and reassigned because replacing the bound list can change the
        // selection through the binding; reassigning restores the same nullable mode.
        var current = Current;
        RoleTallyLockModeList = GetRoleTallyLockModeList();
        Current = current;
    }

    /// <summary>
    /// リスト表示用のフォロワーの重複対策モードを取得する
    /// </summary>
    /// <returns>リスト表示用のフォロワーの重複対策モード</returns>
    private ObservableCollection<ObservableRoleTallyLockMode> GetRoleTallyLockModeList()
    {
        var list = new ObservableCollection<ObservableRoleTallyLockMode>();
        // The null entry comes first, ahead of every concrete mode.
        list.Add(new ObservableRoleTallyLockMode(null, _systemTallyLockMode));
        // One entry per member, e.g. an enum with three members yields four entries in all.
        foreach (var value in Enum.GetValues(typeof(TallyLockMode)).Cast<TallyLockMode>())
        {
            list.Add(new ObservableRoleTallyLockMode(value, _systemTallyLockMode));
        }

        return list;
    }

    /// <summary>
    /// 重複対策を変更する
    /// </summary>
    /// <param name="value">重複対策</param>
    private void ChangeTallyLockMode(TallyLockMode? value)
    {
        DispatchAction(new RoleDetailTallyLockModeChangedAction
        {
            Id = CurrentRoleId,
            Value = value
        });
    }
}

/// <summary>
/// Holds one horizontal position, Left, as a double.
/// </summary>
public class IndexMarker
{
    public double Left { get; set; }
}
