/*
 * Keeps a follow-target picker in step with the selected role in the store and turns the
 * operator's pick into a dispatched change action. UpdateItem caches the target, size, zoom kind
 * and close-up flag of the role's follower, and the command handler later reads those cached
 * fields to choose a size range. The choice list is built from every FollowTarget value before
 * subscribing. The command is enabled only while CanDetailChange holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels;

public class RoleDetailFollowerFollowTargetViewModel : RoleDetailSettingsItemBase
{
    private FollowTarget? _currentFollowTarget;
    private ObservableCollection<ObservableRoleDetailFollowTarget> _followTargetList = new();
    private DelegateCommand<FollowTarget?>? _onFollowTargetChanged;
    /// <summary>
    /// Starts at -12, the low end of the non-close-up range, and falls back to it again when the
    /// role has no follower.
    /// </summary>
    private int _targetSize = -12;
    private ZoomKind _zoomKind;
    private bool _closeUpFollowing;

    public RoleDetailFollowerFollowTargetViewModel(IStore<State> store) : base(store)
    {
    }

    public FollowTarget? CurrentFollowTarget
    {
        get => _currentFollowTarget;
        set => SetProperty(ref _currentFollowTarget, value);
    }

    public ObservableCollection<ObservableRoleDetailFollowTarget> FollowTargetList
    {
        get => _followTargetList;
        set => SetProperty(ref _followTargetList, value);
    }

    public DelegateCommand<FollowTarget?> OnFollowTargetChanged =>
        _onFollowTargetChanged ?? (_onFollowTargetChanged = new DelegateCommand<FollowTarget?>(
            value => { ChangeFollowTarget(value); },
            _ => CanDetailChange
        ).ObservesProperty(() => CanDetailChange));

    /// <summary>
    /// The anonymous object compares by value across its members, so a change in any of these
    /// follower fields, the edit state or the selected role gives a different key.
    /// </summary>
    protected override object GetItemUpdateKey(State state)
    {
        return new
        {
            state.RoleDetailSettingState.RoleRowSelected.Follower?.TargetSize,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.Zoom,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.CloseUp?.Enabled,
            state.RoleDetailSettingState.RoleRowSelected.Follower?.FollowTarget,
            state.RoleSetSettingState.EditState,
            state.RoleDetailSettingState.RoleRowSelected.Id
        };
    }

    protected override void InitializeBeforeSubscribing()
    {
        CurrentFollowTarget = FollowTarget.None;
        FollowTargetList = GetFollowTargetList();
    }

    protected override void UpdateItem(Role value)
    {
        // Without a follower each cached field falls back to a default, so the picker shows None.
        CurrentFollowTarget = value.Follower?.FollowTarget ?? FollowTarget.None;
        _targetSize = value.Follower?.TargetSize ?? -12;
        _zoomKind = value.Follower?.Zoom ?? ZoomKind.None;
        _closeUpFollowing = value.Follower?.CloseUp?.Enabled ?? false;
    }

    private static ObservableCollection<ObservableRoleDetailFollowTarget>
        GetFollowTargetList()
    {
        return new ObservableCollection<ObservableRoleDetailFollowTarget>(
            Enum.GetValues(typeof(FollowTarget)).Cast<FollowTarget>()
                .Select(n => new ObservableRoleDetailFollowTarget { Value = n})
        );
    }
    
    private void ChangeFollowTarget(FollowTarget? value)
    {
        // The picked value, not CurrentFollowTarget, goes into the close-up check, and a null pick
        // is sent as the enum default. For example, a cached size of -12 is checked against 4 to
        // 16 for close-up following, otherwise against -12 to 8.
        DispatchAction(new RoleDetailFollowTargetChangedActions
        {
            Id = CurrentRoleId,
            FollowTarget = value.GetValueOrDefault(),
            TargetSize = RoleUtils.IsCloseUpFollowing(_closeUpFollowing, _zoomKind, value) ? 
                TargetSizeIconMapper.ValidateAndRoundToInt(_targetSize, 
                    4d,
                    16d) : 
                TargetSizeIconMapper.ValidateAndRoundToInt(_targetSize, 
                    -12d,
                    8d)
        });
    }
}
