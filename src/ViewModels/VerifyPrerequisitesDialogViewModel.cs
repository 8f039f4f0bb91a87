/*
 * Shows pre-start verification results held in the Redux store. One subscription mirrors the fetch
 * status, and another rebuilds the item list and the distance and angle warnings whenever the
 * verification result changes. Both subscriptions sit in one CompositeDisposable and are released
 * through Dispose when the dialog closes. The OK command is the only path in this view model that
 * requests closing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
	/// <summary>
	/// 起動前検証ダイアログのViewModel
	/// </summary>
	public class VerifyPrerequisitesDialogViewModel : BindableBase, IDialogAware
	{
		/// <summary>
		/// ダイアログを閉じるイベント
		/// </summary>
		public event Action<IDialogResult>? RequestClose;

		// Redux store
		private readonly IStore<State> _store;
		// ダイアログサービス
		private readonly IDialogService _dialogService;
		// Dispose済みフラグ
		private bool _disposed;
		// ダイアログを閉じるコマンド
		private DelegateCommand? _onOkButtonClicked = null;
		// Disposable管理
		private readonly CompositeDisposable _disposables = new();
		// ダイアログを閉じることができるかのフラグ
		private readonly bool _canCloseDialog = true;
		// 検証結果のリスト (内部管理用)
		private ObservableCollection<ObservableVerificationItem> _verificationResultList = new();
		// 検証取得状態
		private VerificationFetchStatus _fetchStatus;
		// 距離警告状態
		private bool _isDistanceWarning;
		// 距離警告メッセージ
		private string _distanceWarningMessage = string.Empty;
		// 画角警告状態
		private bool _isAngleWarning;
		// 画角警告メッセージ
		private string _angleWarningMessage = string.Empty;

		public VerifyPrerequisitesDialogViewModel(IStore<State> store, IDialogService dialogService)
		{
			_store = store;
			_dialogService = dialogService;

			// 起動前検証取得状態の変更を検知
			IDisposable verificationFetchStateUnsubscriber = store
				.DistinctUntilChanged(state => new { state.McoState.VerificationFetchState })
				.Subscribe(state =>
				{
					UpdateState(state.McoState.VerificationFetchState);
				});
			// Collecting both subscriptions here lets a single Dispose end them together.
			_disposables.Add(verificationFetchStateUnsubscriber);

			// 起動前検証結果の変更を検知
			IDisposable verificationUnsubscriber = store
				.DistinctUntilChanged(state => new { state.McoState.Verification })
				.Subscribe(state =>
				{
					UpdateParam(state.McoState.Verification);
				});
			_disposables.Add(verificationUnsubscriber);
		}

		public ObservableCollection<ObservableVerificationItem> VerificationItemList
		{
			get => _verificationResultList;
			set => SetProperty(ref _verificationResultList, value);
		}
		public bool IsDistanceWarning
		{
			get => _isDistanceWarning;
			set => SetProperty(ref _isDistanceWarning, value);
		}
		public string DistanceWarningMessage
		{
			get => _distanceWarningMessage;
			set => SetProperty(ref _distanceWarningMessage, value);
		}
		public bool IsAngleWarning
		{
			get => _isAngleWarning;
			set => SetProperty(ref _isAngleWarning, value);
		}
		public string AngleWarningMessage
		{
			get => _angleWarningMessage;
			set => SetProperty(ref _angleWarningMessage, value);
		}
		public VerificationFetchStatus FetchStatus
		{
			get => _fetchStatus;
			set => SetProperty(ref _fetchStatus, value);
		}
		public DelegateCommand OnOkButtonClicked
		{
			get => _onOkButtonClicked ?? (_onOkButtonClicked = new DelegateCommand(() =>
			{
				// OKボタンが押下されたら、ダイアログを閉じる
				this.CloseDialog();
			}));
		}
		public string Title { get => Resources.verifyPrerequisites; }

		/// <summary>
		/// The field is readonly and set to true, so the dialog can always be closed.
		/// </summary>
		public bool CanCloseDialog() => _canCloseDialog;

		public void OnDialogClosed()
		{
			// Closing the dialog disposes the view model, which ends both store subscriptions.
			Dispose();
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
		}

		public void Dispose()
		{
			// This guard makes a second call to Dispose do nothing.
			if (_disposed)
			{
				return;
			}
			_disposed = true;
			// Disposableリソースを解放
			_disposables.Dispose();
		}

		/// <summary>
		/// 起動前検証取得状態の変更を画面変数に反映する処理
		/// </summary>
		private void UpdateState(VerificationFetchStatus state)
		{
			this.FetchStatus = state;
		}

		/// <summary>
		/// 起動前検証結果の変更を画面変数に反映する処理
		/// </summary>
		private void UpdateParam(Verification verification)
		{
			// A null result leaves the previous list and warnings untouched. Otherwise the
			// warnings are recomputed first, and then the list is replaced by a new collection
			// that wraps each item together with the store. Replacing the list rather than editing
			// it lets the setter raise a change notification.
			if (verification == null)
			{
				return;
			}
			// 警告情報挿入
			this.UpdateWarningsFromVerification(verification);

			// 起動前検証結果挿入
			this.VerificationItemList = new ObservableCollection<ObservableVerificationItem>(verification.VerificationItems.Select(v => new ObservableVerificationItem(v,_store)));
			return;
		}

		/// <summary>
		/// 検証結果から警告メッセージを決定し、プロパティを更新する
		/// </summary>
		/// <param name="verification">検証結果</param>
		private void UpdateWarningsFromVerification(Verification verification)
		{
			// Every call starts from no warning and an empty message, so a result with no problem
			// items clears earlier warnings.
			bool isDistanceWarning = false;
			string distanceWarningMessage = string.Empty;
			bool isAngleWarning = false;
			string angleWarningMessage = string.Empty;

			if (verification?.VerificationItems != null)
			{
				// Items are checked in order, and a later item with the same id overwrites an
				// earlier one. For example, [Distance Warn, Angle Unavailable] yields
				// msg_distanceWarn for distance and msg_verifyPrerequisitesFailed for angle.
				// [Distance Warn, Distance Failed] ends with the failure message.
				foreach (var item in verification.VerificationItems)
				{
					// Ids other than Distance and Angle have no effect on the warnings.
					var itemType = item.Id.ToEnum();

					if (itemType == VerificationItemId.Distance)
					{
						if (item.Status == VerificationStatus.Warn)
						{
							isDistanceWarning = true;
							distanceWarningMessage = Resources.msg_distanceWarn;
						}
						else if (item.Status == VerificationStatus.Failed || item.Status == VerificationStatus.Unavailable)
						{
							// Failed and Unavailable share the same generic failure message.
							isDistanceWarning = true;
							distanceWarningMessage = Resources.msg_verifyPrerequisitesFailed;
						}
					}
					else if (itemType == VerificationItemId.Angle)
					{
						if (item.Status == VerificationStatus.Warn)
						{
							isAngleWarning = true;
							angleWarningMessage = Resources.msg_convergenceAngleWarn;
						}
						else if (item.Status == VerificationStatus.Failed || item.Status == VerificationStatus.Unavailable)
						{
							isAngleWarning = true;
							angleWarningMessage = Resources.msg_verifyPrerequisitesFailed;
						}
					}
				}
			}

			// The properties are set only after the loop, so the view sees one final value for
			// each.
			IsDistanceWarning = isDistanceWarning;
			DistanceWarningMessage = distanceWarningMessage;
			IsAngleWarning = isAngleWarning;
			AngleWarningMessage = angleWarningMessage;
		}

		/// <summary>
		/// ダイアログを閉じる処理
		/// </summary>
		private void CloseDialog()
		{
			// The result carries no button result, because this dialog only offers OK.
			RequestClose?.Invoke(new DialogResult());
		}
	}
}
