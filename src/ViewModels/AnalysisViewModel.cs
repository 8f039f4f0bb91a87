/*
 * Backs the detection visualization toggle. Two store subscriptions keep it in sync: one mirrors
 * ApplicationState.IsDetectionVisualizationVisible into IsDetectionVisualizationOn, and the other
 * enables the toggle from the McoState status and the overhead cameras. The toggle command never
 * sets the property itself; it dispatches an action, and the change comes back through the first
 * subscription.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels;

public class AnalysisViewModel : BindableBase
{
    private readonly IStore<State>? _store;

    private bool _canDetectionVisualizationChange;
    private bool _isDetectionVisualizationOn;
    private DelegateCommand<bool?>? _onDetectionVisualizationChanged;

    public AnalysisViewModel(IStore<State>? store)
    {
        _store = store;

        // DistinctUntilChanged passes a state on only when the chosen key differs from the
        // previous one, so unrelated dispatches leave the property alone.
        _store.DistinctUntilChanged(state => state.ApplicationState.IsDetectionVisualizationVisible).Subscribe(
            state =>
            {
                IsDetectionVisualizationVisibleChanged(state.ApplicationState.IsDetectionVisualizationVisible);
            });

        // The anonymous key compares its members with their default equality, so a new
        // OverheadCameras list instance counts as a change even when its contents are equal.
        _store.DistinctUntilChanged(state => new
        {
            state.McoState.Status,
            state.DeviceState.OverheadCameras
        }).Subscribe(state =>
        {
            McoStateStatusChanged(state.McoState.Status, state.DeviceState.OverheadCameras);
        });
    }

    public bool CanDetectionVisualizationChange
    {
        get => _canDetectionVisualizationChange;
        set => SetProperty(ref _canDetectionVisualizationChange, value);
    }

    public bool IsDetectionVisualizationOn
    {
        get => _isDetectionVisualizationOn;
        set => SetProperty(ref _isDetectionVisualizationOn, value);
    }
    public DelegateCommand<bool?> OnDetectionVisualizationChanged
    {
        get
        {
            return _onDetectionVisualizationChanged ??=
                new DelegateCommand<bool?>(value => DetectionVisualizationChanged(value));
        }
    }

    /// <summary>
    /// A null parameter dispatches nothing, so the store keeps its current visibility.
    /// </summary>
    private void DetectionVisualizationChanged(bool? state)
    {
        if (state != null)
        {
            if ((bool)state)
            {
                _store.Dispatch(new UpdateIsDetectionVisualizationVisibleAction()
                {
                    IsVisible = true
                });
            }
            else
            {
                _store.Dispatch(new UpdateIsDetectionVisualizationVisibleAction()
                {
                    IsVisible = false
                });
            }
        }
    }

    private void IsDetectionVisualizationVisibleChanged(bool isVisible)
    {
        IsDetectionVisualizationOn = isVisible;
    }

    private void McoStateStatusChanged(MachineStatus status, List<Camera> cameras)
    {
        // Enabled only while the status is Running and a camera with Id 1 is present; any other
        // status disables the toggle.
        CanDetectionVisualizationChange = (status == MachineStatus.Running &&
                                               cameras.Any(x => x.Id == 1));
    }
}
