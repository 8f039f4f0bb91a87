/*
 * Hosts the main window's reactions to the shared Redux store: it mirrors the selected tab and the
 * camera-measurement overlay into bindable properties, and shows store-driven message dialogs.
 * Three store projections each go through DistinctUntilChanged, so a handler runs only when its
 * own slice changes. Window closing applies the same unsaved-edit rules as tab switching in the
 * menu and cancels the close with a warning instead of dispatching. Confirmation results travel
 * back into the store as a ConfirmedResultedAction that carries the original message Source.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;

namespace RoleSettingApp.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private readonly IStore<State> _store;
        private readonly IDialogService _dialogService;
        private DelegateCommand? _windowLoaded;
        private DelegateCommand<CancelEventArgs>? _windowClosing;
        private MenuTab _menuTabSelected;
        private bool _canExecute = true;
        private Visibility _isCamMeasurementDialogOpend = Visibility.Collapsed;

        public MainWindowViewModel(IStore<State> store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;

            // Each projection is an anonymous type, and anonymous types compare by value, so
            // DistinctUntilChanged suppresses notifications until the projected field itself
            // changes, even though the store emits on every dispatch.
            _store.Select(state => new { Message = state.ApplicationState.Message })
                  .DistinctUntilChanged()
                  .Subscribe(state => MessageStateChanged(state.Message));

            _store.Select(state => new { MenuTabSelected = state.ApplicationState.MenuTabSelected })
                  .DistinctUntilChanged()
                  .Subscribe(state => UpdateMenuTabSelected(state.MenuTabSelected));

            _store.Select(state => new { IsCameraMeasurementDialogOpened = state.CalibrationSettingState.IsCameraMeasurementDialogOpened })
                  .DistinctUntilChanged()
                  .Subscribe(state => UpdateCamMeasurementDialogOpend(state.IsCameraMeasurementDialogOpened));
        }

        /// <summary>
        /// Raised with OK only after the unsaved-edit warning from WindowClosing is dismissed.
        /// </summary>
        public event Action<IDialogResult>? RequestClose;

        public bool CanExecute
        {
            get { return _canExecute; }
            set { SetProperty(ref _canExecute, value); }
        }

        public MenuTab MenuTabSelected
        {
            get { return _menuTabSelected; }
            set { SetProperty(ref _menuTabSelected, value); }
        }

        /// <summary>
        /// Exposed as a Visibility rather than a bool, so the view can bind it without a converter:
        /// true maps to Visible and false to Collapsed.
        /// </summary>
        public Visibility IsCamMeasurementDialogOpend
        {
            get { return _isCamMeasurementDialogOpend; }
            set { SetProperty(ref _isCamMeasurementDialogOpend, value); }
        }

        public DelegateCommand WindowLoaded => _windowLoaded ?? (_windowLoaded = new DelegateCommand(() =>
        {
            _store.Dispatch(new MainWindowLoadedAction());
        }));
        /// <summary>
        /// The close check reads a fresh snapshot of the store instead of the bound properties, so
        /// it sees dirty flags from every settings slice at the moment of closing.
        /// </summary>
        public DelegateCommand<CancelEventArgs> WindowClosing => _windowClosing ?? (_windowClosing = new DelegateCommand<CancelEventArgs>(e =>
        {
            var state = _store.GetState();
            var tab = state.ApplicationState.MenuTabSelected;
            var isEditing = state.ApplicationState.IsSettingEditing;
            var calibrationHasDiff = state.CalibrationSettingState.HasDifference;
            var isDirty = state.RoleSetSettingState.IsDirty || state.VirtualCameraSettingState.IsDirty || state.RoleSettingState.IsDirty;

            // && binds tighter than ||, so this reads editing AND ((RoleSetting AND dirty) OR
            // DeviceSetting). Example: editing on DeviceSetting with nothing dirty still blocks
            // the close, while editing on RoleSetting with no dirty slice lets it through.
            if (isEditing && (tab == MenuTab.RoleSetting && isDirty || tab == MenuTab.DeviceSetting))
            {
                ShowSwitchEditingScreenDialog(Properties.Resources.msg_applyOrCancel);
                // Setting Cancel keeps the window open; the action below is dispatched only when
                // neither guard fires.
                e.Cancel = true;
                return;
            }
            if (tab == MenuTab.Calibration && calibrationHasDiff)
            {
                ShowSwitchEditingScreenDialog(Properties.Resources.msg_applyOrRetrieveSettings);
                e.Cancel = true;
                return;
            }

            MainWindowClosingAction action = new MainWindowClosingAction();
            _store.Dispatch(action);
        }));

        private void ShowSwitchEditingScreenDialog(string message)
        {
            // The dialog has only an OK button, so the callback ignores the result.
            _dialogService.ShowDialog("MessageDialog", new DialogParameters() { { "message", message }, { "message-type", MessageType.Warning }, { "button-type", MessageButtonType.Ok } }, _ =>
            {
                RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
            });
        }

        private void MessageStateChanged(Message? message)
        {
            // A message is shown only when Confirmed has a value. A null message or a null
            // Confirmed shows nothing, so the ConfirmedResultedAction dispatched below cannot
            // reopen the same kind of prompt unless its Confirmed is set.
            if (message?.Confirmed != null)
            {
                ShowMessageDialog(message);
            }
        }

        private void UpdateMenuTabSelected(MenuTab selected)
        {
            MenuTabSelected = selected;
        }

        private void UpdateCamMeasurementDialogOpend(bool opened)
        {
            IsCamMeasurementDialogOpend = opened ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowMessageDialog(Message message)
        {
            // BeginInvoke queues the modal dialog on the UI thread at ContextIdle instead of
            // opening it inside the store notification, so the Subscribe callback and the dispatch
            // that triggered it return first.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                _dialogService.ShowDialog("MessageDialog", new DialogParameters() { { "message", message.Sentence }, { "message-type", message.MessageType }, { "button-type", message.MessageButtonType } }, dr =>
                {
                    // OK and Yes both count as confirmed and every other result as not confirmed.
                    // Source is copied so reducers can tell which prompt was answered.
                    ConfirmedResultedAction action = new ConfirmedResultedAction { Message = new Message { Source = message.Source, Confirmed = (dr.Result == ButtonResult.OK || dr.Result == ButtonResult.Yes) } };
                    _store.Dispatch(action);
                });
            }, DispatcherPriority.ContextIdle);
        }
    }
}
