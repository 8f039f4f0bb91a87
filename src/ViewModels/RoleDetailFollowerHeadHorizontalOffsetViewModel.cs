/*
 * Keeps one slider for the follower's horizontal face offset in step with the store and sends the
 * user's choice back as an action. When the store changes, UpdateItem loads the stored offset, or
 * the follower default, into the raw slider value. It then derives a clamped integer state and its
 * display text from that value. While the slider moves, the changing command only refreshes that
 * state and text. When the value settles, the changed command clamps and truncates the raw value
 * and dispatches it for the current role ID. Both commands are enabled by CanDetailChange, while
 * CanChange separately reflects the follow target and composition.
 */
using System;
using System.Linq.Expressions;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using State = RoleSettingApp.Models.States.State;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// 役職設定画面 - フォロワー詳細設定 - タレント-顔のPCTに対するヨコ位置
/// </summary>
public class RoleDetailFollowerHeadHorizontalOffsetViewModel : RoleDetailSettingsItemBase
{
    /// <summary>
    /// Raw slider value, a double that may sit anywhere on the track before it is clamped and
    /// truncated.
    /// </summary>
    private double _currentFollowerHeadHorizontalOffset;
    /// <summary>
    /// Text for the bound text box; after UpdateItem or a changing event it holds the clamped
    /// integer, not the raw value.
    /// </summary>
    private string _displayCurrentFollowerHeadHorizontalOffset;
    /// <summary>
    /// Clamped, truncated copy of the raw value kept as a double, e.g. a raw 16.4 becomes 15 and a
    /// raw -2.7 becomes -2.
    /// </summary>
    private double _currentFollowerHeadHorizontalOffsetState;
    private double _followerHeadHorizontalOffsetMaxValue;
    private double _followerHeadHorizontalOffsetMinValue;
    private double _followerHeadHorizontalOffsetTickFrequency;
    private double _followerHeadHorizontalOffsetTicksValue;
    private DelegateCommand? _onFollowerHeadHorizontalOffsetValueChanged;
    private DelegateCommand? _onFollowerHeadHorizontalOffsetValueChanging;
    /// <summary>
    /// Set only in UpdateItem from the follow target and composition; the two commands take their
    /// enabled state from CanDetailChange instead.
    /// </summary>
    private bool _canChange;
    private string _valueRange = string.Empty;

    public RoleDetailFollowerHeadHorizontalOffsetViewModel(IStore<State> store) : base(store)
    {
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
    /// タレント-顔のPCTに対するヨコ
    /// </summary>
    public double CurrentFollowerHeadHorizontalOffset
    {
        get => _currentFollowerHeadHorizontalOffset;
        set => SetProperty(ref _currentFollowerHeadHorizontalOffset, value);
    }

    /// <summary>
    /// 表示用のタレント-顔のPCTに対するヨコ
    /// </summary>
    /// <remarks> TextBoxのバインド用 </remarks>
    public string DisplayCurrentFollowerHeadHorizontalOffset
    {
        get => _displayCurrentFollowerHeadHorizontalOffset;
        set => SetProperty(ref _displayCurrentFollowerHeadHorizontalOffset, value);
    }

    /// <summary>
    /// タレント-顔のPCTに対するヨコの状態
    /// </summary>
    public double CurrentFollowerHeadHorizontalOffsetState
    {
        get => _currentFollowerHeadHorizontalOffsetState;
        set => SetProperty(ref _currentFollowerHeadHorizontalOffsetState, value);
    }

    /// <summary>
    /// タレント-顔のPCTに対するヨコの最大値
    /// </summary>
    public double FollowerHeadHorizontalOffsetMaxValue
    {
        get => _followerHeadHorizontalOffsetMaxValue;
        set => SetProperty(ref _followerHeadHorizontalOffsetMaxValue, value);
    }

    /// <summary>
    /// タレント-顔のPCTに対するヨコの最小値
    /// </summary>
    public double FollowerHeadHorizontalOffsetMinValue
    {
        get => _followerHeadHorizontalOffsetMinValue;
        set => SetProperty(ref _followerHeadHorizontalOffsetMinValue, value);
    }

    /// <summary>
    /// タレント-顔のPCTに対するヨコのスライダーの目盛の頻度
    /// </summary>
    public double FollowerHeadHorizontalOffsetTickFrequency
    {
        get => _followerHeadHorizontalOffsetTickFrequency;
        set => SetProperty(ref _followerHeadHorizontalOffsetTickFrequency, value);
    }

    /// <summary>
    /// タレント-顔のPCTに対するヨコのスライダーの目盛の値
    /// </summary>
    public double FollowerHeadHorizontalOffsetTicksValue
    {
        get => _followerHeadHorizontalOffsetTicksValue;
        set => SetProperty(ref _followerHeadHorizontalOffsetTicksValue, value);
    }

    /// <summary>
    /// タレント-顔のPCTに対するヨコの数値の範囲
    /// </summary>
    public string ValueRange
    {
        get => _valueRange;
        set => SetProperty(ref _valueRange, value);
    }

    /// <summary>
    ///  タレント-顔のPCTに対するヨコ 値変更時のイベント
    /// </summary>
    /// <remarks> スライダの左右端をマウスで押しっ放しの可能性があるためスライダーのValueChangedで実装 </remarks>
    public DelegateCommand OnFollowerHeadHorizontalOffsetValueChanged =>
        _onFollowerHeadHorizontalOffsetValueChanged ??=
            new DelegateCommand(ChangeFollowerHeadHorizontalOffset, () => this.CanDetailChange)
                .ObservesProperty(() => this.CanDetailChange);

    /// <summary>
    ///  タレント-顔のPCTに対するヨコ 値変更中のイベント
    /// </summary>
    public DelegateCommand OnFollowerHeadHorizontalOffsetValueChanging =>
        _onFollowerHeadHorizontalOffsetValueChanging ??=
            new DelegateCommand(
                    () =>
                    {
                        // Runs during a drag and updates only the local state and display text;
                        // nothing is dispatched until the changed command runs.
                        UpdateCurrentFollowerHeadHorizontalOffsetState();
                    },
                    () => this.CanDetailChange)
                .ObservesProperty(() => this.CanDetailChange);


    /// <summary>
    /// ストアの購読を開始する前に初期化を行う
    /// </summary>
    protected override void InitializeBeforeSubscribing()
    {
        // The track spans -15 to 15, the same bounds the clamp uses before dispatch, with a tick
        // mark every 5 units.
        this.FollowerHeadHorizontalOffsetMaxValue = 15;
        this.FollowerHeadHorizontalOffsetMinValue = -15;
        this.FollowerHeadHorizontalOffsetTickFrequency = 5;
        this.FollowerHeadHorizontalOffsetTicksValue = 1;
        // The range label text comes from the localized resources.
        this.ValueRange = Resources.horizontalMarginHyphenRange;
    }

    /// <summary>
    /// 更新キーを取得する
    /// </summary>
    /// <param name="state"> 状態 </param>
    /// <returns> フォロワーのタレント-顔のPCTに対するヨコ, 追従対象, フォロワーの構成, 編集状態, 選択中の役職のID </returns>
    protected override object GetItemUpdateKey(State state)
    {
        // The value tuple compares member by member, so a change to the offset, composition,
        // follow target, edit state or selected role ID produces a different key.
        return (state.RoleDetailSettingState.RoleRowSelected.Follower?.HeadHorizontalOffset,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.Composition,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
            state.RoleSetSettingState.EditState, state.RoleDetailSettingState.RoleRowSelected.Id);
    }

    /// <summary>
    /// 項目を反映する
    /// </summary>
    /// <param name="value">役職情報</param>
    protected override void UpdateItem(Role value)
    {
        // A role without follower settings falls back to the follower default offset rather than
        // zero.
        this.CurrentFollowerHeadHorizontalOffset =
            value.Follower?.HeadHorizontalOffset ?? Follower.GetDefaultValue().HeadHorizontalOffset;
        // Provisional text that the next call replaces with the clamped value, e.g. a stored 20
        // first shows "20" and then "15".
        this.DisplayCurrentFollowerHeadHorizontalOffset = $"{(int)this.CurrentFollowerHeadHorizontalOffset}";
        UpdateCurrentFollowerHeadHorizontalOffsetState();
        // A null Follower matches neither pattern, so CanChange is false; otherwise either
        // condition alone is enough, e.g. composition Manual enables it whatever the follow target
        // is.
        this.CanChange = value.Follower?.FollowTarget is (FollowTarget.All or FollowTarget.Group) ||
                         value.Follower?.Composition is (FollowerComposition.Manual or FollowerComposition.None);
    }

    /// <summary>
    /// フォロワーのタレント-顔のPCTに対するヨコを変更する
    /// </summary>
    private void ChangeFollowerHeadHorizontalOffset()
    {
        // The clamp runs first, then the cast truncates toward zero: 7.8 sends 7, -3.6 sends -3,
        // 22 sends 15.
        var offset = (int)Math.Clamp(this.CurrentFollowerHeadHorizontalOffset, -15d, 15d);
        DispatchAction(new RoleDetailFollowHeadHorizontalOffsetChangedActions
        {
            Id = CurrentRoleId,
            Value = offset
        });
    }

    /// <summary>
    /// 現在のフォロワーのタレント-顔のPCTに対するヨコの状態を更新する
    /// </summary>
    private void UpdateCurrentFollowerHeadHorizontalOffsetState()
    {
        // Uses the same clamp and truncation as the dispatch path, so the displayed number equals
        // what releasing the slider here would send.
        this.CurrentFollowerHeadHorizontalOffsetState =
            (int)Math.Clamp(this.CurrentFollowerHeadHorizontalOffset, -15d, 15d);
        this.DisplayCurrentFollowerHeadHorizontalOffset = $"{(int)this.CurrentFollowerHeadHorizontalOffsetState}";
    }
}
