/*
 * Shows the first pose device's connection status, address and pan/tilt values from the store.
 * Opening the dialog marks it as open in the store. The OK command clears that mark and closes the
 * dialog. The store subscription lives in _disposables and is released once when the dialog
 * closes.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Redux;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System.Reactive.Linq;

namespace RoleSettingApp.ViewModels
{
    public class PoseDeviceInfoDialogViewModel : BindableBase, IDialogAware
    {
        private readonly IStore<RoleSettingApp.Models.States.State> _store;
        /// <summary>
        /// Holds the store subscription so that Dispose can release it.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Makes Dispose run only once.
        /// </summary>
        private bool _disposed;

        public event Action<IDialogResult> RequestClose;

        private DelegateCommand _onOkButtonClicked;

        private bool _canCloseDialog = true;
        /// <summary>
        /// Each field shows the notSet text until the first pose arrives.
        /// </summary>
        private string _connectionStatus = Properties.Resources.notSet;
        private string _destinationAddress = Properties.Resources.notSet;
        private string _panParam = Properties.Resources.notSet;
        private string _tiltParam = Properties.Resources.notSet;

        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            set { SetProperty(ref _connectionStatus, value); }
        }

        public string DestinationAddress
        {
            get { return _destinationAddress; }
            set { SetProperty(ref _destinationAddress, value); }
        }

        public string PanParam
        {
            get { return _panParam; }
            set { SetProperty(ref _panParam, value); }
        }

        public string TiltParam
        {
            get { return _tiltParam; }
            set { SetProperty(ref _tiltParam, value); }
        }

        public string Title
        {
            get { return Properties.Resources.poseDeviceConnectionInfo; }
        }

        public DelegateCommand OnOkButtonClicked =>
            _onOkButtonClicked ?? (_onOkButtonClicked = new DelegateCommand(() => {
                CloseDialog();
            }));

        public PoseDeviceInfoDialogViewModel(IStore<RoleSettingApp.Models.States.State> store, IDialogService dialogService)
        {
            _store = store;
            _dialogService = dialogService;
            var statePoseUnsubscriber = _store.DistinctUntilChanged(state => state.DeviceState.Poses).Subscribe(state => {
                // Only the first pose is shown; a null or empty pose list passes null, and the
                // fields keep their previous values.
                UpdateParam(state.DeviceState.Poses?.FirstOrDefault());
            }); ;
            _disposables.Add(statePoseUnsubscriber);

        }

        public bool CanCloseDialog() => _canCloseDialog;

        public void OnDialogClosed()
        {
            _store.Dispatch(new UpdateIsPoseDeviceInfoDialogOpenedAction { IsOpened = false });
            Dispose();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The matching false flag is dispatched in OnDialogClosed, however the dialog closes.
            _store.Dispatch(new UpdateIsPoseDeviceInfoDialogOpenedAction { IsOpened = true });
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set before disposing so a repeated call returns early.
            _disposed = true;

            _disposables.Dispose();
        }

        private void UpdateParam(Pose pose)
        {

            if (pose != null)
            {
                ConnectionStatus = (pose.ConnectionStatus == PoseDeviceConnectionStatus.Connected) ? Properties.Resources.connected : Properties.Resources.disconnect;
                // IPv4 is preferred, then IPv6, then the notSet text.
                DestinationAddress = pose.Address?.V4 ?? pose.Address?.V6 ?? Properties.Resources.notSet;

                // Scaled by 100 and shown with two decimals in the current culture, so 1234 shows
                // as "12.34" and -5 as "-0.05"; a null value shows the notSet text.
                var panScaled = (decimal?)pose?.Pan / 100;
                var panScaledValue = panScaled.HasValue ? panScaled.GetValueOrDefault().ToString("F2") : null;
                PanParam = panScaledValue ?? Properties.Resources.notSet;

                var tiltScaled = (decimal?)pose?.Tilt / 100;
                var tiltScaledValue = tiltScaled.HasValue ? tiltScaled.GetValueOrDefault().ToString("F2") : null;
                TiltParam = tiltScaledValue ?? Properties.Resources.notSet;
            }
        }

        private void CloseDialog()
        {
            RequestClose?.Invoke(new DialogResult());
        }
    }
}
