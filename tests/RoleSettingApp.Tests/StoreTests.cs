// Jobs on the store alone: the actions the view models dispatch, and what the state then holds.
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models;
using RoleSettingApp.Models.States;
using RoleSettingApp.Tests.Support;
using RoleSettingApp.ViewModels;
using Xunit;

namespace RoleSettingApp.Tests;

public class StoreTests
{
    /// <summary>
    /// Each test builds its own store with StoreFactory's defaults, so no state carries over from
    /// one test to the next.
    /// </summary>
    private static IStore<State> NewStore() => StoreFactory.Create();

    private static RoleSet RoleSet(int id, string name) => new() { Id = id, Name = name };

    [Fact]
    public void J7_RoleSetsFromTheStartState_AreEditedAndSavedWithTheirLists()
    {
        var store = NewStore();
        // The view model is built before the load so that its edit-mode command acts on this
        // store; any dialog it asks for is recorded and answered OK without being shown.
        var roleSets = new RoleSetSettingViewModel(store, new RecordingDialogService());
        store.Dispatch(new RoleSettingLoadFinishedAction
        {
            RoleSetList = [RoleSet(1, "A")],
            VirtualCameraList = [new VirtualCamera { Id = 1, CameraName = "VC1" }],
            RoleList = [new Role { Id = 1, Name = "Stage" }],
        });
        Assert.NotNull(store.GetState().RoleSettingState.RoleList);

        // Entering edit mode leaves the state clean: nothing counts as dirty until an edit is
        // dispatched after it.
        roleSets.OnEditModeChanged.Execute(true);
        Assert.False(store.GetState().RoleSetSettingState.IsDirty);
        store.Dispatch(new RoleSetNameChangedAction { RoleSetId = 1, RoleSetName = "Concert" });
        // Virtual camera 2 is not in the loaded list, and the saved list checked below expects it
        // to follow VC1, so a name given to an unknown id adds that camera.
        store.Dispatch(new VirtualCameraDetailCameraNameChangedAction { Id = 2, CameraName = "VC2" });
        Assert.True(store.GetState().VirtualCameraSettingState.IsDirty);
        // Leaving edit mode is what carries the edited role sets, virtual cameras and roles into
        // McoState, and it returns the edit state to Unedit.
        roleSets.OnEditModeChanged.Execute(false);

        var saved = store.GetState().McoState;
        Assert.Equal("Concert", Assert.Single(saved.RoleSets).Name);
        Assert.Equal(["VC1", "VC2"], saved.VirtualCameras.Select(vc => vc.CameraName));
        Assert.Equal("Stage", Assert.Single(saved.Roles).Name);
        Assert.Equal(EditState.Unedit, store.GetState().RoleSetSettingState.EditState);
    }

    [Fact]
    public void J25_DisplayUnit_IsStored()
    {
        var store = NewStore();
        store.Dispatch(new DisplayUnitSettingsSelectAction { DisplayUnit = DisplayUnit.Inch });
        Assert.Equal(DisplayUnit.Inch, store.GetState().McoState.DisplayUnitSettings.DisplayUnit);
    }

    [Fact]
    public void J26_CompositionAdjustmentMethod_IsStored()
    {
        var store = NewStore();
        store.Dispatch(new CompositionAdjustmentMethodChangedAction { Composition = Composition.Subject });
        Assert.Equal(Composition.Subject, store.GetState().McoState.AdjustmentMethod.CompositionAdjustment);
    }

    [Fact]
    public void J27_EveryTabFromTheStartState_IsSelectedWithTheRoleScreensOpen()
    {
        var store = NewStore();
        var dialogs = new RecordingDialogService();
        _ = new RoleSetSettingViewModel(store, dialogs);
        _ = new RoleDetailFollowerTargetSizeRangeViewModel(store);
        var menu = new MenuViewModel(store, dialogs);
        // Only the role sets are loaded, so the tab switches below run with the virtual camera and
        // role lists never set.
        store.Dispatch(new RoleSettingLoadFinishedAction { RoleSetList = [RoleSet(1, "A")] });

        // The list visits MonitoringSetting first and last, so coming back to a tab already left
        // is checked as well as each first visit.
        foreach (var (tab, click) in new[]
        {
            (MenuTab.MonitoringSetting, menu.OnMonitoringSettingTabClicked),
            (MenuTab.DeviceSetting, menu.OnDeviceSettingTabClicked),
            (MenuTab.SystemSetting, menu.OnSystemSettingTabClicked),
            (MenuTab.Calibration, menu.OnCalibrationTabClicked),
            (MenuTab.RoleSetting, menu.OnRoleSettingTabClicked),
            (MenuTab.MonitoringSetting, menu.OnMonitoringSettingTabClicked),
        })
        {
            click.Execute();
            Assert.Equal(tab, store.GetState().ApplicationState.MenuTabSelected);
        }
        Assert.Equal("A", Assert.Single(store.GetState().RoleSetSettingState.RoleSetList!).Name);
        // None of the switches, including the one away from the role setting tab, asked the dialog
        // service for anything.
        Assert.Empty(dialogs.Shown);
    }

    [Fact]
    public void J19_CalibrationImage_SwitchedToTheOverheadCameraOfTheSameNumber_ShowsItAsOverhead()
    {
        var store = NewStore();
        var image = new CalibrationCameraImageViewModel(store);
        store.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = 1 });

        // The overhead camera list's selection of its camera 1.
        store.Dispatch(new CalibrationCameraListRowSelectedAction { IsOverheadCamera = true });
        // The same camera number is selected both before and after switching to the overhead list,
        // so the image can only be marked overhead through the list selection, not through a
        // changed number.
        store.Dispatch(new CameraRowSelectedActions { SelectedCameraNo = 1 });
        Assert.True(image.ImageArea.IsOverheadCamera);
    }

    [Fact]
    public void Store_NewSubscriberGetsCurrentStateThenEachNewState()
    {
        var store = NewStore();
        var seen = new List<MenuTab>();
        // The subscription lasts until the end of the test; its first call comes at once with the
        // start tab, RoleSetting, before any dispatch.
        using var _ = store.Subscribe(s => seen.Add(s.ApplicationState.MenuTabSelected));
        store.Dispatch(new MenuTabSelectChangedAction { SelectedTab = MenuTab.SystemSetting });
        Assert.Equal([MenuTab.RoleSetting, MenuTab.SystemSetting], seen);
    }

    [Fact]
    public void Store_LastMiddlewareIsOutermost()
    {
        var order = new List<string>();
        // Each named middleware records its name before passing the action on, so the list shows
        // the order the middlewares run in.
        Middleware<State> Named(string name) => _ => next => action => { order.Add(name); return next(action); };
        // With inner passed first and outer last, outer runs first: the last middleware given
        // wraps all the earlier ones.
        var store = StoreFactory.Create(Named("inner"), Named("outer"));
        store.Dispatch(new SettingEditingChangedAction { IsEditing = true });
        Assert.Equal(["outer", "inner"], order);
    }

    [Fact]
    public void DiffItems_GivesChangedOrNewItemsAndRemovedIds()
    {
        // Items are matched by id: id 1 kept with a new name and id 3 added both go to modify,
        // while id 2, gone from the new list, comes back only as an id to remove.
        var (modify, remove) = Utils.DiffItems(
            new List<RoleSet> { RoleSet(1, "A"), RoleSet(2, "B") },
            new List<RoleSet> { RoleSet(1, "A2"), RoleSet(3, "C") });
        Assert.Equal([1, 3], modify.Select(r => r.Id));
        Assert.Equal([2], remove);
    }

    [Fact]
    public void EditClearedByRestoringSnapshot_IsNotDirty()
    {
        var store = NewStore();
        store.Dispatch(new McoRoleSetsChangedAction { RoleSetList = [RoleSet(1, "A")] });
        store.Dispatch(new McoVirtualCamerasChangedAction { VirtualCameraList = [new VirtualCamera { Id = 1, CameraName = "VC1" }] });
        store.Dispatch(new RoleSetSettingEditingStateChangedAction { Value = EditState.Editing });
        store.Dispatch(new VirtualCameraDetailClearButtonClickedAction { Id = 1, RoleSetId = 1 });
        Assert.True(store.GetState().VirtualCameraSettingState.IsDirty);
        // Dispatching the snapshot taken at the start of editing makes the state clean again, so
        // dirtiness follows a comparison with that snapshot rather than a flag set by any edit.
        store.Dispatch(new McoVirtualCamerasChangedAction { VirtualCameraList = store.GetState().VirtualCameraSettingState.EditingStartSetting! });
        Assert.False(store.GetState().VirtualCameraSettingState.IsDirty);
    }

    [Fact]
    public void MachineStatus_StartsOff()
    {
        Assert.Equal(MachineStatus.Off, new State().McoState.Status);
        // Off is the zero value, so a MachineStatus that is never set reads as Off.
        Assert.Equal(0, (int)MachineStatus.Off);
    }
}
