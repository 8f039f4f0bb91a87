/*
 * Keeps the follower's vertical face offset slider in step with the store, snapping the continuous
 * slider value to a defined HeadVerticalOffset member for display. UpdateItem loads the stored
 * enum, or the follower default, as a number into the raw slider value, then derives the snapped
 * state and its text. During a drag, the changing command repeats only that snapping. The changed
 * command snaps the raw slider value, converts it to a defined member or the default, and
 * dispatches it for the current role ID. Both commands are enabled only while CanDetailChange is
 * true.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using State = RoleSettingApp.Models.States.State;

namespace RoleSettingApp.ViewModels;

/// <summary>
/// 役職設定画面 - フォロワー詳細設定 - ボトム or トップ
/// </summary>
public class RoleDetailFollowerHeadVerticalOffsetViewModel : RoleDetailSettingsItemBase
{
    /// <summary>
    /// Raw slider position as a double; the snapped enum member is kept separately in the state
    /// field.
    /// </summary>
    private double _currentFollowerHeadVerticalOffset;
    private string _displayCurrentFollowerHeadVerticalOffset;
    /// <summary>
    /// Enum member whose numeric value lies within 2.5 of the raw slider value, or the enum's zero
    /// value when none does.
    /// </summary>
    private HeadVerticalOffset _currentFollowerHeadVerticalOffsetState;
    private double _followerHeadVerticalOffsetMaxValue;
    private double _followerHeadVerticalOffsetMinValue;
    private double _followerHeadVerticalOffsetTickFrequency;
    private double _followerHeadVerticalOffsetTickValue;
    private DelegateCommand? _onFollowerHeadVerticalOffsetValueChanged;
    private DelegateCommand? _onFollowerHeadVerticalOffsetValueChanging;
    private string _valueRange = string.Empty;

    public RoleDetailFollowerHeadVerticalOffsetViewModel(IStore<State> store) : base(store)
    {
    }

    /// <summary>
    /// 現在の追従対象 顔のPCTに対するたて
    /// </summary>
    public double CurrentFollowerHeadVerticalOffset
    {
        get => _currentFollowerHeadVerticalOffset;
        set => SetProperty(ref _currentFollowerHeadVerticalOffset, value);
    }

    /// <summary>
    /// 表示用の現在のタレント-顔のPCTに対するたて
    /// </summary>
    /// <remarks> TextBoxのバインド用 </remarks>
    public string DisplayCurrentFollowerHeadVerticalOffset
    {
        get => _displayCurrentFollowerHeadVerticalOffset;
        set => SetProperty(ref _displayCurrentFollowerHeadVerticalOffset, value);
    }

    /// <summary>
    /// 現在の追従対象 顔のPCTに対するたての状態
    /// </summary>
    public HeadVerticalOffset CurrentFollowerHeadVerticalOffsetState
    {
        get => _currentFollowerHeadVerticalOffsetState;
        set => SetProperty(ref _currentFollowerHeadVerticalOffsetState, value);
    }

    /// <summary>
    /// 追従対象 顔のPCTに対するたての最大値
    /// </summary>
    public double FollowerHeadVerticalOffsetMaxValue
    {
        get => _followerHeadVerticalOffsetMaxValue;
        set => SetProperty(ref _followerHeadVerticalOffsetMaxValue, value);
    }

    /// <summary>
    /// 追従対象 顔のPCTに対するたての最小値
    /// </summary>
    public double FollowerHeadVerticalOffsetMinValue
    {
        get => _followerHeadVerticalOffsetMinValue;
        set => SetProperty(ref _followerHeadVerticalOffsetMinValue, value);
    }

    /// <summary>
    /// 追従対象 顔のPCTに対するたてのスライダーの目盛の頻度
    /// </summary>
    public double FollowerHeadVerticalOffsetTickFrequency
    {
        get => _followerHeadVerticalOffsetTickFrequency;
        set => SetProperty(ref _followerHeadVerticalOffsetTickFrequency, value);
    }

    /// <summary>
    /// 追従対象 顔のPCTに対するたてのスライダーの目盛の値
    /// </summary>
    public double FollowerHeadVerticalOffsetTickValue
    {
        get => _followerHeadVerticalOffsetTickValue;
        set => SetProperty(ref _followerHeadVerticalOffsetTickValue, value);
    }

    /// <summary>
    /// フォロワーのタレント-顔のPCTに対するたての数値の範囲
    /// </summary>
    public string ValueRange
    {
        get => _valueRange;
        set => SetProperty(ref _valueRange, value);
    }

    /// <summary>
    /// フォロワーの顔のPCTに対するたて 値変更時のイベント
    /// </summary>
    /// <remarks> スライダの左右端をマウスで押しっ放しの可能性があるためスライダーのValueChangedで実装 </remarks>
    public DelegateCommand OnFollowerHeadVerticalOffsetValueChanged =>
        _onFollowerHeadVerticalOffsetValueChanged ??=
            new DelegateCommand(ChangeFollowerHeadVerticalOffset, () => this.CanDetailChange)
                .ObservesProperty(() => this.CanDetailChange);

    /// <summary>
    /// フォロワーの顔のPCTに対するたて 値変更中のイベント
    /// </summary>
    public DelegateCommand OnFollowerHeadVerticalOffsetValueChanging =>
        _onFollowerHeadVerticalOffsetValueChanging ??=
            new DelegateCommand(
                    () =>
                    {
                        UpdateCurrentFollowerHeadVerticalOffsetState();
                    },
                    () => this.CanDetailChange)
                .ObservesProperty(() => this.CanDetailChange);

    /// <summary>
    /// ストアの購読を開始する前に初期化を行う
    /// </summary>
    protected override void InitializeBeforeSubscribing()
    {
        // The track spans -15 to 15 with a tick mark every 5 units, and its plus and minus buttons
        // move one HeadVerticalOffset step of 5.
        this.FollowerHeadVerticalOffsetMaxValue = 15;
        this.FollowerHeadVerticalOffsetMinValue = -15;
        this.FollowerHeadVerticalOffsetTickFrequency = 5;
        this.FollowerHeadVerticalOffsetTickValue = 5;
        this.ValueRange = Resources.headroomHyphenRange;
    }

    /// <summary>
    /// 更新キーを取得する
    /// </summary>
    /// <param name="state"> 状態 </param>
    /// <returns>フォロワーのタレント-顔のPCTに対するたて, フォロワーのズーム, 編集状態,選択中の役職のID </returns>
    protected override object GetItemUpdateKey(State state)
    {
        // The value tuple compares member by member, so any change to the vertical offset, zoom,
        // edit state or selected role ID produces a different key.
        return (state.RoleDetailSettingState.RoleRowSelected.Follower?.HeadVerticalOffset,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
            state.RoleSetSettingState.EditState,
            state.RoleDetailSettingState.RoleRowSelected.Id);
    }

    /// <summary>
    /// 項目を反映する
    /// </summary>
    /// <param name="value">役職情報</param>
    protected override void UpdateItem(Role value)
    {
        // The enum is turned into its integer value so it can drive the numeric slider; a role
        // without follower settings uses the default member's value.
        this.CurrentFollowerHeadVerticalOffset =
            (int?)value.Follower?.HeadVerticalOffset ?? (int)Follower.GetDefaultValue().HeadVerticalOffset;
        // Provisional text; the next call replaces it with the snapped member's value.
        this.DisplayCurrentFollowerHeadVerticalOffset = $"{(int)this.CurrentFollowerHeadVerticalOffset}";
        UpdateCurrentFollowerHeadVerticalOffsetState();
    }

    /// <summary>
    /// フォロワーの顔のPCTに対するたてを変換する
    /// </summary>
    /// <param name="value">変換対象の値</param>
    /// <returns>変換された値</returns>
    private static HeadVerticalOffset ConvertHeadVerticalOffset(int value)
    {
        // Starts from the follower default, so any integer that is not a member value is sent as
        // the default instead of an undefined enum value.
        var headVerticalOffset = Follower.GetDefaultValue().HeadVerticalOffset;
        // With an int argument, Enum.IsDefined looks for a member with exactly that numeric value.
        if (Enum.IsDefined(typeof(HeadVerticalOffset), value))
        {
            headVerticalOffset = (HeadVerticalOffset)value;
        }

        return headVerticalOffset;
    }

    /// <summary>
    /// フォロワーの顔のPCTに対するたてを変更する
    /// </summary>
    private void ChangeFollowerHeadVerticalOffset()
    {
        // Converts the snapped state derived from the raw slider value, so the stored member
        // matches the one shown.
        UpdateCurrentFollowerHeadVerticalOffsetState();
        DispatchAction(new RoleDetailFollowHeadVerticalOffsetChangedActions
        {
            Id = CurrentRoleId,
            Value = ConvertHeadVerticalOffset((int)this.CurrentFollowerHeadVerticalOffsetState)
        });
    }

    /// <summary>
    /// 現在のフォロワーの顔のPCTに対するたての状態を更新する
    /// NOTE: 状態ごとの入力範囲は -2.5 〜 +2.5のため、入力値を元に状態を決定する
    /// </summary>
    private void UpdateCurrentFollowerHeadVerticalOffsetState()
    {
        // Scans members in the order Enum.GetValues returns them and keeps the first whose value n
        // satisfies n-2.5 <= raw <= n+2.5. Because the bounds are inclusive, a raw value exactly
        // 2.5 from two members goes to the first one found. With no match, FirstOrDefault yields
        // default(HeadVerticalOffset), the zero value.
        this.CurrentFollowerHeadVerticalOffsetState = Enum.GetValues(typeof(HeadVerticalOffset))
            .Cast<HeadVerticalOffset>()
            .FirstOrDefault(t => this.CurrentFollowerHeadVerticalOffset >= (int)t - 2.5 &&
                                 this.CurrentFollowerHeadVerticalOffset <= (int)t + 2.5);
        // Shows the snapped member's number, so the text moves in steps between members while the
        // slider moves smoothly.
        this.DisplayCurrentFollowerHeadVerticalOffset = $"{(int)this.CurrentFollowerHeadVerticalOffsetState}";
    }
}
