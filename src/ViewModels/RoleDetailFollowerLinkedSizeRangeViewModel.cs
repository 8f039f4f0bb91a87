/*
 * Shows the follower's zoom linkage as a forward-or-reverse choice and dispatches the chosen
 * ZoomKind for the current role. UpdateItem mirrors the stored zoom into the two check flags. It
 * enables the choice only when the zoom is not Size and the follow target is neither All nor
 * Group. The command's string parameter is parsed as a ZoomKind, and input that does not parse is
 * dropped without dispatching an action.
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
/// 役職設定画面 - フォロワー詳細設定 - 大きさに対する追従対象の大きさの変動割合
/// </summary>
public class RoleDetailFollowerLinkedSizeRangeViewModel : RoleDetailSettingsItemBase
{
    private bool _linkedSizeRangeCanChange;
    /// <summary>
    /// Forward starts checked, so the pair has one selection before any store data is applied.
    /// </summary>
    private bool _isCheckedForward = true;
    private bool _isCheckedReverse;
    private DelegateCommand<string>? _onLinkedSizeRangeChanged;

    public RoleDetailFollowerLinkedSizeRangeViewModel(IStore<State> store) : base(store)
    {
    }

    public bool IsCheckedForward
    {
        get => _isCheckedForward;
        set => SetProperty(ref _isCheckedForward, value);
    }

    public bool IsCheckedReverse
    {
        get => _isCheckedReverse;
        set => SetProperty(ref _isCheckedReverse, value);
    }

    /// <summary>
    /// 追従対象の大きさに対する大きさの変動割合が変更可能かどうか
    /// </summary>
    public bool LinkedSizeRangeCanChange
    {
        get => _linkedSizeRangeCanChange;
        set => SetProperty(ref _linkedSizeRangeCanChange, value);
    }

    /// <summary>
    /// 追従対象の大きさに対する大きさの変動割合が変更時のイベント
    /// </summary>
    public DelegateCommand<string> OnLinkedSizeRangeChanged =>
        _onLinkedSizeRangeChanged ??=
            new DelegateCommand<string>(LinkedSizeRangeChanged, _ => LinkedSizeRangeCanChange)
                .ObservesProperty(() => LinkedSizeRangeCanChange);


    /// <summary>
    /// 更新キーを取得する
    /// </summary>
    /// <param name="state"> 状態 </param>
    /// <returns> 追従対象, フォロワーのズーム, 選択中の役職のID </returns>
    protected override object GetItemUpdateKey(State state)
    {
        // The value tuple compares member by member, so a change to the follow target, zoom or
        // selected role ID gives a different key.
        return (state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
            state.RoleDetailSettingState.RoleRowSelected.Id);
    }

    /// <summary>
    /// ストアの購読を開始する前に初期化を行う
    /// </summary>
    protected override void InitializeBeforeSubscribing()
    {
        this.IsCheckedForward = true;
        this.IsCheckedReverse = false;
    }

    /// <summary>
    /// 項目を反映する
    /// </summary>
    /// <param name="value">役職情報</param>
    protected override void UpdateItem(Role value)
    {
        // When the zoom is Size, the flags keep their previous values, so the last forward or
        // reverse choice stays shown while IsChangeable disables the control.
        if (value.Follower?.Zoom != ZoomKind.Size)
        {
            // A missing follower is shown as Forward.
            var zoomKind = value.Follower?.Zoom ?? ZoomKind.Forward;
            this.IsCheckedForward = zoomKind == ZoomKind.Forward;
            this.IsCheckedReverse = zoomKind == ZoomKind.Reverse;
        }

        this.LinkedSizeRangeCanChange = IsChangeable(value.Follower?.Zoom, value.Follower?.FollowTarget);
    }

    /// <summary>
    /// フォロワー詳細設定 - 大きさに対する追従対象の大きさの変動割合の変更可能かどうか
    /// </summary>
    /// <param name="zoomKind">ズーム種別</param>
    /// <param name="followTarget">追従対象</param>
    /// <returns>true: 変更可, false: 変更不可</returns>
    private static bool IsChangeable(ZoomKind? zoomKind, FollowTarget? followTarget)
    {
        // A role without follower settings passes two nulls, so the setting cannot be changed.
        if (zoomKind is null || followTarget is null)
        {
            return false;
        }

        // E.g. zoom Forward with target All gives false, and zoom Reverse with any target other
        // than All or Group gives true.
        return zoomKind.Value is not ZoomKind.Size &&
               followTarget.Value
                   is not (FollowTarget.All or FollowTarget.Group);
    }

    /// <summary>
    /// 大きさに対する追従対象の大きさの変動割合の変更
    /// </summary>
    private void LinkedSizeRangeChanged(string? param)
    {
        // This overload is case-sensitive; a null or unmatched parameter makes it return false.
        var ok = Enum.TryParse(param, out ZoomKind followerZoom);

        if (!ok)
        {
            return;
        }

        // The check flags are not touched here; only UpdateItem sets them from the stored zoom.
        DispatchAction(new RoleDetailFollowZoomChangedActions
        {
            Id = CurrentRoleId,
            Value = followerZoom
        });
    }
}
