/*
 * Presents the follower's base-point order as a string from "1" to "5" and dispatches the chosen
 * number for the current role. UpdateItem enables editing only when the follow target is BasePoint
 * and loads the stored index, clamped, into RelativeOrder. ChangeRelativeOrder parses the input,
 * clamps it the same way, shows the result at once and then dispatches it.
 */
using System;
using System.Linq.Expressions;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using State = RoleSettingApp.Models.States.State;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// 役職設定画面 - フォロワー詳細設定 - 基準点-ここは重複しますよ対策で上下左右の順番
/// </summary>
public class RoleDetailFollowerRelativeOrderViewModel : RoleDetailSettingsItemBase
{
    /// <summary>
    /// Every write after initialization clamps first, so the value is always one of "1" through
    /// "5".
    /// </summary>
    private string _relativeOrder;
    private bool _canChange;
    private DelegateCommand<string>? _onRelativeOrderChanged;


    public RoleDetailFollowerRelativeOrderViewModel(IStore<State> store) : base(store)
    {
    }

    /// <summary>
    /// 基準点-ここは重複しますよ対策で上下左右の順番
    /// </summary>
    public string RelativeOrder
    {
        get => _relativeOrder;
        set => SetProperty(ref _relativeOrder, value);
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
    /// 基準点-ここは重複しますよ対策で上下左右の順番変更イベント
    /// </summary>
    public DelegateCommand<string> OnRelativeOrderChanged =>
        _onRelativeOrderChanged ??=
            new DelegateCommand<string>(ChangeRelativeOrder, _ => CanChange)
                .ObservesProperty(() => CanChange);

    /// <summary>
    /// 更新キーを取得する
    /// </summary>
    /// <param name="state"> 状態 </param>
    /// <returns> フォロワーの基準点対策で上下左右の順番を扱うフラグ, フォロワーの基準点対策で上下左右の順番, 追従対象, 編集状態, 選択中の役職のID </returns>
    protected override object GetItemUpdateKey(State state)
    {
        // The value tuple compares member by member, so a change to the exclude-main-target flag,
        // index, follow target, edit state or role ID gives a different key.
        return (state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTargetOptions?.ExcludeMainTarget,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTargetOptions?.Index,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
            state.RoleSetSettingState.EditState,
            state.RoleDetailSettingState.RoleRowSelected.Id);
    }

    /// <summary>
    /// ストアの購読を開始する前に初期化を行う
    /// </summary>
    protected override void InitializeBeforeSubscribing()
    {
        this.RelativeOrder = "1";
        this.CanChange = false;
    }

    /// <summary>
    /// 項目を反映する
    /// </summary>
    /// <param name="value">役職情報</param>
    protected override void UpdateItem(Role value)
    {
        // A null Follower or any target other than BasePoint disables the control.
        CanChange = value.Follower?.FollowTarget is FollowTarget.BasePoint;

        UpdateRelativeOrder(value);
    }

    /// <summary>
    /// フォロワーの基準点対策で上下左右の順番を更新
    /// </summary>
    /// <param name="value">役職情報</param>
    private void UpdateRelativeOrder(Role value)
    {
        // A missing follower or options object falls back to 1, the same value set before
        // subscribing.
        var index = value.Follower?.FollowTargetOptions?.Index ?? 1;

        // Stored values outside the range are shown at the nearest end, e.g. 0 shows "1" and 9
        // shows "5".
        index = Math.Clamp(index, 1, 5);

        RelativeOrder = index.ToString();
    }

    /// <summary>
    /// 基準点-ここは重複しますよ対策で上下左右の順番を変更
    /// </summary>
    /// <param name="value">入力された順番</param>
    private void ChangeRelativeOrder(string value)
    {
        // Empty or non-numeric input is ignored, leaving RelativeOrder and the store unchanged.
        if (!int.TryParse(value, out var index))
        {
            return;
        }

        // 適用
        index = Math.Clamp(index, 1, 5);
        // Written back before dispatch so the box shows the clamped value at once, e.g. input "8"
        // becomes "5" and 5 is sent.
        RelativeOrder = index.ToString();
        DispatchAction(new RoleDetailFollowRelativeOrderChangedAction
        {
            Id = CurrentRoleId,
            Value = index
        });
    }
}
