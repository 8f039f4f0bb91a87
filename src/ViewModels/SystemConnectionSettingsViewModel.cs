/*
 * Mirrors the connected system's address and port from the Redux store into bindable fields, lets
 * the operator edit them, and then either dispatches the edited values or restores the stored
 * ones. Two store subscriptions stay live from construction until the dialog closes. One copies
 * SystemConnection into the fields unless a local edit is in progress. The other copies the shared
 * IsSettingEditing flag into IsEditMode. Edit raises the local editing flag, so store updates stop
 * overwriting what the operator types, and Apply and Clear both lower it again.
 */
using System;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;
using System.Windows;

namespace RoleSettingApp.ViewModels
{
	public class SystemConnectionSettingsViewModel : BindableBase, IDialogAware
	{
		/// <summary>
		/// Port 80 is accepted as a single value, and otherwise only ports 1024 through 65535
		/// inclusive are accepted.
		/// </summary>
		public const uint HttpPort = 80;
		public const uint PortRangeMin = 1024;
		public const uint PortRangeMax = 65535;

		public event Action<IDialogResult>? RequestClose;

		private readonly IStore<State> _store;
		private readonly IDisposable _unsubscriber;
		private readonly IDisposable _isSettingEditingUnsubscriber;

		/// <summary>
		/// This is a local guard that blocks store updates from reaching the fields. It is separate
		/// from IsEditMode, which only follows the store.
		/// </summary>
		private bool _isSystemConnectionSettingsEditing = false;

		private bool _isEditMode = false;
		private DelegateCommand? _onEditButtonClicked = null;
		private DelegateCommand? _onApplyButtonClicked = null;
		private DelegateCommand? _onClearButtonClicked = null;
		private string _iPAddress = string.Empty;
		private string _portNoRange = Resources.portNoRangeHttp;
		private string _portNo = HttpPort.ToString();
		private Visibility _isPortNoErrorVisible = Visibility.Hidden;

		public SystemConnectionSettingsViewModel(IStore<State> store)
		{
			_store = store;
			_unsubscriber = _store
				.DistinctUntilChanged(state => new { state.ApplicationState.SystemConnection }) // SystemConnectionに変更が無い時はstateを発行しない
				.Subscribe(state =>
				{
					SystemConnectionStateChanged(state.ApplicationState.SystemConnection);
				});
			_isSettingEditingUnsubscriber = _store
				.DistinctUntilChanged(state => new { state.ApplicationState.IsSettingEditing })
				.Subscribe(state =>
				{
					IsSettingEditingStateChanged(state.ApplicationState.IsSettingEditing);
				});
		}

		public string IPAddress
		{
			get => _iPAddress;
			set => SetProperty(ref _iPAddress, value);
		}
		public string PortNoRange
		{
			get => _portNoRange;
			set => SetProperty(ref _portNoRange, value);
		}
		public string PortNo
		{
			get => _portNo;
			set
			{
				SetProperty(ref _portNo, value);
				// Validation runs on every assignment, including those from the store and from
				// restore. For example, "8080" and "80" hide the error, while "443" and an empty
				// string show it.
				IsPortNoErrorVisible = this.CanUsePortNo(this.PortNo)
					? Visibility.Hidden
					: Visibility.Visible;
			}
		}
		public Visibility IsPortNoErrorVisible
		{
			get => _isPortNoErrorVisible;
			set => SetProperty(ref _isPortNoErrorVisible, value);
		}
		public bool IsSystemConnectionSettingsEditing
		{
			get => _isSystemConnectionSettingsEditing;
			set => SetProperty(ref _isSystemConnectionSettingsEditing, value);
		}

		public bool IsEditMode
		{
			get => _isEditMode;
			set => SetProperty(ref _isEditMode, value);
		}
		public DelegateCommand OnEditButtonClicked
		{
			// Each command is built on first access and then reused.
			get => _onEditButtonClicked ?? (_onEditButtonClicked = new DelegateCommand(ExecuteEdit));
		}
		public DelegateCommand OnApplyButtonClicked
		{
			get => _onApplyButtonClicked ?? (_onApplyButtonClicked = new DelegateCommand(DispatchSystemConnectionApplyAction));
		}
		public DelegateCommand OnClearButtonClicked
		{
			get => _onClearButtonClicked ?? (_onClearButtonClicked = new DelegateCommand(ExecuteRestore));
		}

		public string Title { get => Resources.import; }
		public bool CanCloseDialog() => true;

		public void OnDialogClosed()
		{
			// After this the view model no longer follows store changes.
			_unsubscriber.Dispose();
			_isSettingEditingUnsubscriber.Dispose();
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
		}

		private void CloseDialog(bool isOK=true)
		{
			RequestClose?.Invoke(new DialogResult(isOK? ButtonResult.OK : ButtonResult.Cancel));
		}

		private bool CanUsePortNo(string portNo)
		{
			// int.TryParse rejects non-numeric text such as "abc". Text such as "70000" or "-1"
			// parses but then fails the range check below.
			if (!int.TryParse(portNo, out int intPortNo))
			{
				return false;
			}
			if (intPortNo == HttpPort || (intPortNo >= PortRangeMin && intPortNo <= PortRangeMax))
			{
				return true;
			}
			return false;
		}

		private void SystemConnectionStateChanged(SystemConnection state)
		{
			// While the operator is editing, changes to SystemConnection in the store are ignored,
			// so typed values survive.
			if (!IsSystemConnectionSettingsEditing)
			{
				IPAddress = state?.Address?.V4 ?? string.Empty;
				// A null connection leaves the port empty, which makes the port error visible.
				PortNo = state != null ? state.PortNo.ToString() : String.Empty;
			}
		}

		private void IsSettingEditingStateChanged(bool state)
		{
			IsEditMode = state;
		}

		private void ExecuteEdit()
		{
			IsSystemConnectionSettingsEditing = true;
			_store.Dispatch(new SettingEditingChangedAction { IsEditing = true });
		}
		private void ExecuteRestore()
		{
			// 編集前の値に戻します
			State state = _store.GetState();
			// The flag is cleared first so that later store changes can reach the fields again.
			// The fields are then reloaded from the current store state.
			IsSystemConnectionSettingsEditing = false;
			IPAddress = state.ApplicationState.SystemConnection.Address?.V4 ?? string.Empty;
			PortNo = state.ApplicationState.SystemConnection.PortNo.ToString();
			_store.Dispatch(new SettingEditingChangedAction { IsEditing = false });
		}
		private void DispatchSystemConnectionApplyAction()
		{
			// The flag is cleared before dispatching, so any SystemConnection change the apply
			// action produces flows back into the fields through the subscription.
			IsSystemConnectionSettingsEditing = false;
			SystemConnection systemConnection = new SystemConnection();
			IpAddress ipAddress = new IpAddress();
			ipAddress.V4 = IPAddress;
			systemConnection.Address = ipAddress;
			systemConnection.PortNo = int.Parse(PortNo);
			_store.Dispatch(new SystemConnectionSettingsApplyBuutonClickedAction { Value = systemConnection });
			_store.Dispatch(new AfterSystemConnectionSettingsApplyBuutonClickedAction());
			_store.Dispatch(new SettingEditingChangedAction { IsEditing = false });
		}
	}
}
