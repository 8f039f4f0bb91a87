/*
 * Drives the left-hand tab menu: it turns tab clicks into MenuTabSelectChangedAction dispatches
 * after checking the store for unsaved edits, and it keeps one boolean per tab for the view. Store
 * subscriptions update those flags from the selected tab, enable or disable the whole menu while
 * measuring, and react to machine status. A lost connection disables the Calibration tab, and if
 * that tab is showing, one warning is shown and the app returns to RoleSetting. Blocked switches
 * show an OK-only warning and then reassert the tab the user stays on.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;

namespace RoleSettingApp.ViewModels
{
    public class MenuViewModel : BindableBase
    {
        private readonly IStore<State> _store;
        private readonly IDialogService _dialogService;
        private DelegateCommand? _onRoleSettingTabClicked;
        private DelegateCommand? _onMonitoringSettingTabClicked;
        private DelegateCommand? _onDeviceSettingTabClicked;
        private DelegateCommand? _onSystemSettingTabClicked;
        private DelegateCommand? _onCalibrationTabClicked;
        /// <summary>
        /// Starts as true so the menu shows RoleSetting as selected before the first store
        /// notification arrives.
        /// </summary>
        private bool _isRoleSettingSelected = true;
        private bool _isMonitoringSettingSelected;
        private bool _isDeviceSettingSelected;
        private bool _isSystemSettingSelected;
        private bool _isCalibrationSelected;
        private bool _isEnabled = true;
        private bool _canCalibrationSelected;
        private bool _isCameraMeasurementDialogVisible;

        public MenuViewModel(IStore<State> store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;

            // Tab selection and the measurement-dialog flag come from one anonymous projection, so
            // a change to either reruns AppStateChanged with both current values.
            store.Select(state => new { IsCameraMeasurementDialogOpened = state.ApplicationState.IsCameraMeasurementDialogOpened, MenuTabSelected = state.ApplicationState.MenuTabSelected })
                 .DistinctUntilChanged()
                 .Subscribe(state => AppStateChanged(state.MenuTabSelected, state.IsCameraMeasurementDialogOpened));

            _store.Select(state => new { Status = state.McoState.Status })
                  .DistinctUntilChanged()
                  .Subscribe(state => McoStateChanged(state.Status));

            // IsEnabled is the inverse of IsMeasuring, so the whole menu stays locked for the
            // duration of a measurement.
            _store.Select(state => new { IsMeasuring = state.ApplicationState.IsMeasuring })
                  .DistinctUntilChanged()
                  .Subscribe(state => UpdateIsEnabled(state.IsMeasuring));
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }
        public bool IsRoleSettingSelected
        {
            get { return _isRoleSettingSelected; }
            set { SetProperty(ref _isRoleSettingSelected, value); }
        }

        public bool IsMonitoringSettingSelected
        {
            get { return _isMonitoringSettingSelected; }
            set { SetProperty(ref _isMonitoringSettingSelected, value); }
        }

        public bool IsDeviceSettingSelected
        {
            get { return _isDeviceSettingSelected; }
            set { SetProperty(ref _isDeviceSettingSelected, value); }
        }

        public bool IsSystemSettingSelected
        {
            get { return _isSystemSettingSelected; }
            set { SetProperty(ref _isSystemSettingSelected, value); }
        }

        public bool IsCalibrationSelected
        {
            get { return _isCalibrationSelected; }
            set { SetProperty(ref _isCalibrationSelected, value); }
        }

        public bool IsCameraMeasurementDialogOpened
        {
            get { return _isCameraMeasurementDialogVisible; }
            set { SetProperty(ref _isCameraMeasurementDialogVisible, value); }
        }

        public bool CanCalibrationSelected
        {
            get { return _canCalibrationSelected; }
            set { SetProperty(ref _canCalibrationSelected, value); }
        }

        public DelegateCommand OnRoleSettingTabClicked => _onRoleSettingTabClicked ?? (_onRoleSettingTabClicked = new DelegateCommand(() =>
        {
            DispatchMenuTabSelectChangedAction(MenuTab.RoleSetting);
        }));
        public DelegateCommand OnMonitoringSettingTabClicked => _onMonitoringSettingTabClicked ?? (_onMonitoringSettingTabClicked = new DelegateCommand(() =>
        {
            DispatchMenuTabSelectChangedAction(MenuTab.MonitoringSetting);
        }));
        public DelegateCommand OnDeviceSettingTabClicked => _onDeviceSettingTabClicked ?? (_onDeviceSettingTabClicked = new DelegateCommand(() =>
        {
            DispatchMenuTabSelectChangedAction(MenuTab.DeviceSetting);
        }));
        public DelegateCommand OnSystemSettingTabClicked => _onSystemSettingTabClicked ?? (_onSystemSettingTabClicked = new DelegateCommand(() =>
        {
            DispatchMenuTabSelectChangedAction(MenuTab.SystemSetting);
        }));
        public DelegateCommand OnCalibrationTabClicked => _onCalibrationTabClicked ?? (_onCalibrationTabClicked = new DelegateCommand(() =>
        {
            DispatchMenuTabSelectChangedAction(MenuTab.Calibration);
        }));
        /// <summary>
        /// Set while the connection-lost warning is queued or open, so repeated status changes (for
        /// example FatalError followed by Booting) do not stack a second warning.
        /// </summary>
        private bool IsConnectionLostDialogConfirming { get; set; }
        /// <summary>
        /// Gathers everything the decision needs from a single GetState snapshot. Dirty means any
        /// of the role-set, virtual-camera or role settings slices has unsaved changes.
        /// </summary>
        private void DispatchMenuTabSelectChangedAction(MenuTab selected)
        {
            var state = _store.GetState();
            var isDirty = state.RoleSetSettingState.IsDirty || state.VirtualCameraSettingState.IsDirty || state.RoleSettingState.IsDirty;
            DispatchMenuTabSelectChangedAction(selected, state.ApplicationState.MenuTabSelected, state.ApplicationState.IsSettingEditing, state.CalibrationSettingState.HasDifference, isDirty);
        }

        /// <summary>
        /// Decision order for a real switch: an unsaved edit on RoleSetting (dirty) or
        /// DeviceSetting (editing alone suffices) warns; then pending calibration differences warn;
        /// otherwise the switch goes ahead. Example: editing on RoleSetting, nothing dirty,
        /// clicking Calibration, so editing is cleared and the tab changes.
        /// </summary>
        private void DispatchMenuTabSelectChangedAction(MenuTab selected, MenuTab currentTab, bool isSettingEditing, bool calibrationHasDiff, bool isDirty)
        {
            if (selected != currentTab)
            {
                if (isSettingEditing && (currentTab == MenuTab.RoleSetting && isDirty || currentTab == MenuTab.DeviceSetting))
                {
                    ShowSwitchEditingScreenDialog(currentTab, Resources.msg_applyOrCancel);
                    return;
                }
                if (calibrationHasDiff && currentTab == MenuTab.Calibration)
                {
                    ShowSwitchEditingScreenDialog(currentTab, Resources.msg_applyOrRetrieveSettings);
                    return;
                }
                // Leaving RoleSetting with nothing dirty resets its edit state to Unedit and
                // clears IsSettingEditing, so the tab does not come back still in edit mode.
                if (currentTab == MenuTab.RoleSetting && !isDirty)
                {
                    var editStateAction = new RoleSetSettingEditingStateChangedAction { Value = EditState.Unedit };
                    var settingEditingAction = new SettingEditingChangedAction { IsEditing = false };
                    _store.Dispatch(editStateAction);
                    _store.Dispatch(settingEditingAction);
                }
                UpdateMenuTabSelected(selected);
                return;
            }
            // A click on the tab already shown still checks calibration differences; without them
            // it simply dispatches the same selection again.
            if (calibrationHasDiff && currentTab == MenuTab.Calibration)
            {
                ShowSwitchEditingScreenDialog(currentTab, Resources.msg_applyOrRetrieveSettings);
                return;
            }

            UpdateMenuTabSelected(selected);
        }

        /// <summary>
        /// Once the warning is dismissed, the current tab is reselected so both the flags and the
        /// store point back at the tab the user is kept on.
        /// </summary>
        private void ShowSwitchEditingScreenDialog(MenuTab currentTab, string message)
        {
            _dialogService.ShowDialog("MessageDialog", new DialogParameters() { { "message", message }, { "message-type", MessageType.Warning }, { "button-type", MessageButtonType.Ok } }, _ =>
            {
                UpdateMenuTabSelected(currentTab);
            });
        }

        /// <summary>
        /// Exactly one tab flag ends up true for a known MenuTab; SetProperty raises change
        /// notifications only for flags whose value actually changed.
        /// </summary>
        private void AppStateChanged(MenuTab selected, bool isCameraMeasurementDialogVisible)
        {
            IsRoleSettingSelected = selected == MenuTab.RoleSetting;
            IsMonitoringSettingSelected = selected == MenuTab.MonitoringSetting;
            IsDeviceSettingSelected = selected == MenuTab.DeviceSetting;
            IsSystemSettingSelected = selected == MenuTab.SystemSetting;
            IsCalibrationSelected = selected == MenuTab.Calibration;
            IsCameraMeasurementDialogOpened = isCameraMeasurementDialogVisible;
        }

        private void McoStateChanged(MachineStatus status)
        {
            // Both FatalError and Booting count as a lost connection, and either one disables the
            // Calibration tab.
            var connectionLost = status == MachineStatus.FatalError || status == MachineStatus.Booting;
            CanCalibrationSelected = !connectionLost;

            // The warning fires only while Calibration is showing, no camera measurement dialog is
            // open and no earlier warning is pending; any other tab just loses access to
            // Calibration.
            if (connectionLost && IsCalibrationSelected && !IsCameraMeasurementDialogOpened && !IsConnectionLostDialogConfirming)
            {
                IsConnectionLostDialogConfirming = true;
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    _dialogService.ShowDialog("MessageDialog", new DialogParameters() { { "message", Resources.msg_connectionLost }, { "message-type", MessageType.Warning }, { "button-type", MessageButtonType.Ok } }, dr =>
                    {
                        IsConnectionLostDialogConfirming = false;
                        // The return to RoleSetting is dispatched straight to the store, skipping
                        // the unsaved-edit checks in DispatchMenuTabSelectChangedAction.
                        _store.Dispatch(new MenuTabSelectChangedAction { SelectedTab = MenuTab.RoleSetting });
                    });
                }, DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// The flags are set locally before dispatching, so the menu updates at once. The store's
        /// echo then reaches AppStateChanged through the subscription, where the same values cause
        /// no further notifications.
        /// </summary>
        private void UpdateMenuTabSelected(MenuTab selected)
        {
            IsRoleSettingSelected = selected == MenuTab.RoleSetting;
            IsMonitoringSettingSelected = selected == MenuTab.MonitoringSetting;
            IsDeviceSettingSelected = selected == MenuTab.DeviceSetting;
            IsSystemSettingSelected = selected == MenuTab.SystemSetting;
            IsCalibrationSelected = selected == MenuTab.Calibration;
            var action = new MenuTabSelectChangedAction { SelectedTab = selected };
            _store.Dispatch(action);
        }

        private void UpdateIsEnabled(bool isMeasuring)
        {
            IsEnabled = !isMeasuring;
        }
    }
}
