/*
 * Keeps a live poll running for each camera and turns the polled values into store actions. Camera
 * list restore, connection completion and polling resume open a session for a MAC address. The
 * session is either video-less or full, and a GetInformation poll runs on it; each successful poll
 * result is posted to the captured context and split into update actions by ExtractInfoValues. The
 * token table, guarded by _tokenLock, records which MAC addresses are polling. Entries are
 * cancelled and removed when polling stops, cameras are removed, the window closes, or a standby
 * change forces the session to reopen as the other kind. Polled standby values come back through
 * the store as StandbyDetectedAction, which drives that reopen.
 */
using NLog;
using Prism.Ioc;
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using static RoleSettingApp.Models.States.Standby;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace RoleSettingApp.Models.Middlewares
{
	public class InformationMiddleware
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly ICameraProtocolFactory _cameraProtocolFactory;
		/// <summary>
		/// Keyed by MAC address; an entry means a poll was started for that camera, and
		/// FetchInformationAsync does nothing while one exists, so callers must remove the entry
		/// before a reopen.
		/// </summary>
		private readonly Dictionary<string, CancellationTokenSource> _tokenTable = new();

		/// <summary>
		/// Read once at construction; every poll callback and failure report is posted to this
		/// context, so dispatches from polling run through it rather than on the thread that raised
		/// them.
		/// </summary>
		private readonly SynchronizationContext _context = SynchronizationContext.Current;

		private readonly object _tokenLock = new object();

		/// <summary>
		/// Set on every action passing through the middleware, so it is null until the first
		/// dispatch; it is used to send SessionOpenedAction through the whole store pipeline.
		/// </summary>
		private IStore<State> _store;

		public InformationMiddleware(ICameraProtocolFactory cameraProtocolFactory)
		{
			_cameraProtocolFactory = cameraProtocolFactory;
		}

		/// <summary>
		/// カメラから取得した情報を格納するアクションを生成する。
		/// </summary>
		/// <param name="p">Tally制御を行うカメラの情報</param>
		/// <param name="infoValues">カメラから取得した情報</param>
		/// <param name="next">ディスパッチャ</param>
		/// <param name="store">ストア(アクションが発行された後の状態が参照できる)</param>
		public void ExtractInfoValues(CameraProtocol p, Dictionary<string, string> infoValues, Dispatcher next, IStore<State> store)
		{
			// pan
			if (WvHttp.TryExtractPan(infoValues, out var pan))
			{
				// Each value is dispatched only when its key can be extracted from this poll's
				// values; a missing key sends no action, so the state keeps its previous value.
				next(new PanUpdatedAction
				{
					MacAddress = p.MacAddress,
					Pan = pan
				});
			}

			// min pan
			if (WvHttp.TryExtractMinPan(infoValues, out var minPan))
			{
				next(new PanMinUpdatedAction
				{
					MacAddress = p.MacAddress,
					MinimumPan = minPan
				});
			}

			// max pan
			if (WvHttp.TryExtractMaxPan(infoValues, out var maxPan))
			{
				next(new PanMaxUpdatedAction
				{
					MacAddress = p.MacAddress,
					MaximumPan = maxPan
				});
			}

			// max pan speed
			if (WvHttp.TryExtractMaxPanSpeed(infoValues, out var maxPanSpeed))
			{
				next(new PanMaxSpeedUpdatedAction
				{
					MacAddress = p.MacAddress,
					MaximumPanSpeed = maxPanSpeed
				});
			}

			// tilt
			if (WvHttp.TryExtractTilt(infoValues, out var tilt))
			{
				next(new TiltUpdatedAction
				{
					MacAddress = p.MacAddress,
					Tilt = tilt
				});
			}

			// min tilt
			if (WvHttp.TryExtractMinTilt(infoValues, out var minTilt))
			{
				next(new TiltMinUpdatedAction
				{
					MacAddress = p.MacAddress,
					MinimumTilt = minTilt
				});
			}

			// max tilt
			if (WvHttp.TryExtractMaxTilt(infoValues, out var maxTilt))
			{
				next(new TiltMaxUpdatedAction
				{
					MacAddress = p.MacAddress,
					MaximumTilt = maxTilt
				});
			}

			// max tilt speed
			if (WvHttp.TryExtractMaxTiltSpeed(infoValues, out var maxTiltSpeed))
			{
				next(new TiltMaxSpeedUpdatedAction
				{
					MacAddress = p.MacAddress,
					MaximumTiltSpeed = maxTiltSpeed
				});
			}

			// zoom
			if (WvHttp.TryExtractZoom(infoValues, out var zoom))
			{
				next(new ZoomUpdatedAction
				{
					MacAddress = p.MacAddress,
					Zoom = zoom
				});
			}

			// min zoom
			if (WvHttp.TryExtractMinZoom(infoValues, out var minZoom))
			{
				next(new ZoomMinUpdatedAction
				{
					MacAddress = p.MacAddress,
					MinimumZoom = minZoom
				});
			}

			// max zoom
			if (WvHttp.TryExtractMaxZoom(infoValues, out var maxZoom))
			{
				next(new ZoomMaxUpdatedAction
				{
					MacAddress = p.MacAddress,
					MaximumZoom = maxZoom
				});
			}

			// max zoom speed
			if (WvHttp.TryExtractMaxZoomSpeed(infoValues, out var maxZoomSpeed))
			{
				next(new ZoomMaxSpeedUpdatedAction
				{
					MacAddress = p.MacAddress,
					MaximumZoomSpeed = maxZoomSpeed
				});
			}

			// tally lamp
			if (WvHttp.TryExtractTallyLamp(infoValues, out var tallyLampString))
			{
				// The raw string is converted to the state enum before dispatch; the tally lamp
				// mode and standby values below follow the same pattern.
				var tallyLamp = WvHttp.ConvertStringToTallyLampState(tallyLampString);
				next(new TallyLampUpdatedAction
				{
					MacAddress = p.MacAddress,
					TallyLampState = tallyLamp
				});
			}

			// tally lamp mode
			if (WvHttp.TryExtractTallyLampMode(infoValues, out var tallyLampModeString))
			{
				var tallyLampMode = WvHttp.ConvertStringToTallyLampModeState(tallyLampModeString);
				next(new TallyLampModeUpdatedAction
				{
					MacAddress = p.MacAddress,
					TallyLampModeState = tallyLampMode
				});
			}

			//standby
			if (WvHttp.TryExtractStandby(infoValues, out var standbyStatus))
			{
				var status = WvHttp.ConvertStringToStandbyStatus(standbyStatus);
				next(new StandbyUpdatedAction
				{
					MacAddress = p.MacAddress,
					StandbyStatus = status
				});

				// The state update above goes straight to next, but the detection is posted and
				// then dispatched through the full store. That way it runs after the current
				// dispatch and re-enters this middleware to reach StandbyDetectedActionProc. It is
				// sent on every poll that carries a standby value, and the handler acts only when
				// the session kind no longer matches.
				_context.Post(a => DispatchStandbyDetectedAction(store, p, status), null);


			}

		}

		/// <summary>
		/// カメラ情報をフェッチするミドルウェア
		/// </summary>
		/// <param name="store"></param>
		/// <returns></returns>
		public Func<Dispatcher, Dispatcher> FetchInformation(IStore<State> store)
		{
			// The curried middleware form expected by the store: given the next dispatcher, it
			// returns a dispatcher that routes lifecycle actions to their handlers and passes
			// everything else through unchanged.
			return next => action =>
			{
				_store = store;

				return action switch
				{
					CameraListRestoredAction cr => CameraListRestoredActionProc(store, next, cr),
					StateBecameIndefiniteAction sbi => StateBecameIndefiniteActionProc(next, sbi),
					ConnectedCameraRemovedAction ccr => ConnectedCameraRemovedActionProc(next, ccr),
					MainWindowClosingAction mwc => MainWindowClosingActionProc(next, mwc),
					PollingStopSucceededAction pss => PollingStopSucceededActionProc(next, pss),
					IStopPollingRequestAction sp => IStopPollingRequestActionProc(next, sp),
					ResumePollingAfterRecoveryAction ra => ResumePollingAfterRecoveryActionProc(store, next, ra),
					StandbyDetectedAction sd => StandbyDetectedActionProc(store, next, sd),
					CameraConnectionCompletedAction cc => CameraConnectionCompleteActionProc(store, next, cc),
					_ => next(action),
				};
			};
		}

		/// <summary>
		/// スタンバイ検知時の処理
		/// </summary>
		/// <param name="store"></param>
		/// <param name="protocol"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		private static Task DispatchStandbyDetectedAction(IStore<State> store, CameraProtocol protocol, Status state)
		{
			// Uses store.Dispatch rather than next so the action passes through every middleware,
			// including this one.
			store.Dispatch(new StandbyDetectedAction
			{
				MacAddress = protocol.MacAddress,
				StandbyStatus = state
			});
			return Task.CompletedTask;
		}

		/// <summary>
		/// セッションを非同期に切断します
		/// </summary>
		/// <param name="p"></param>
		private static async void CloseSession(CameraProtocol p)
		{
			// Awaits the close and disposes its result; as async void, callers continue at once
			// and never wait for the close to finish.
			using (await p.CloseSession())
			{
			}
		}

		/// <summary>
		/// カメラリストが取得された時の処理
		/// </summary>
		/// <param name="store"></param>
		/// <param name="next"></param>
		/// <param name="cr"></param>
		/// <returns></returns>
		private CameraListRestoredAction CameraListRestoredActionProc(IStore<State> store, Dispatcher next, CameraListRestoredAction cr)
		{
			// The action reaches later middleware and the reducer before any polling starts for
			// its MAC addresses.
			next(cr);
			foreach (var macAddress in cr.MacAddresses)
			{
				// Fire-and-forget per camera; addresses already present in the token table are
				// skipped inside FetchInformationAsync.
				FetchInformationAsync(next, macAddress, store);
			}

			return cr;
		}

		/// <summary>
		/// MACアドレスリストの状態が不確定になった状態にするアクションのミドルウェアの実装
		/// </summary>
		/// <param name="next"></param>
		/// <param name="sbi"></param>
		/// <returns></returns>
		private IAction StateBecameIndefiniteActionProc(Dispatcher next, StateBecameIndefiniteAction sbi)
		{
			// Polling is stopped and protocols are removed before the action moves on.
			CloseSessionCameraList(sbi.MacAddressList);
			return next(sbi);
		}

		/// <summary>
		/// カメラプロトコルが削除された時のアクションのミドルウェアの実装
		/// </summary>
		/// <param name="next"></param>
		/// <param name="ccr"></param>
		/// <returns></returns>
		private IAction ConnectedCameraRemovedActionProc(Dispatcher next, ConnectedCameraRemovedAction ccr)
		{
			CloseSessionCameraList(ccr.MacAddressList);
			return next(ccr);
		}
		/// <summary>
		/// メインウィンドウ終了時のアクションのミドルウェアの実装
		/// </summary>
		/// <param name="next"></param>
		/// <param name="mwc"></param>
		/// <returns></returns>
		private IAction MainWindowClosingActionProc(Dispatcher next, MainWindowClosingAction mwc)
		{
			// Also clears every camera protocol held by the factory, not just the sessions.
			CloseSessionAllCamera();
			return next(mwc);
		}

		/// <summary>
		/// ポーリング停止成功時のアクションのミドルウェアの実装
		/// </summary>
		/// <param name="next"></param>
		/// <param name="pss"></param>
		/// <returns></returns>
		private IAction PollingStopSucceededActionProc(Dispatcher next, PollingStopSucceededAction pss)
		{
			// Sessions are torn down only when a device setting import follows; a plain stop
			// leaves them alone.
			if (pss.DoesImportDeviceSetting)
			{
				CloseSessionAllCamera();
			}

			return next(pss);
		}

		/// <summary>
		///  ポーリング停止アクションのミドルウェアの実装
		/// </summary>
		/// <param name="next"></param>
		/// <param name="sp"></param>
		/// <returns></returns>
		private IAction IStopPollingRequestActionProc(Dispatcher next, IStopPollingRequestAction sp)
		{
			// The protocol is kept so ResumePollingAfterRecoveryAction can reopen a session for
			// the same MAC address later.
			CloseSessionCameraNoRemoveCameraProtocol(sp.MacAddress);
			return next(sp);
		}

		/// <summary>
		/// ポーリング再開アクションのミドルウェアの実装
		/// </summary>
		/// <param name="store"></param>
		/// <param name="next"></param>
		/// <param name="ra"></param>
		/// <returns></returns>
		private ResumePollingAfterRecoveryAction ResumePollingAfterRecoveryActionProc(IStore<State> store, Dispatcher next, ResumePollingAfterRecoveryAction ra)
		{
			next(ra);
			FetchInformationAsync(next, ra.MacAddress, store);
			return ra;
		}

		/// <summary>
		/// スタンバイ検知時のアクションのミドルウェアの実装
		/// </summary>
		/// <param name="store"></param>
		/// <param name="next"></param>
		/// <param name="sd"></param>
		/// <returns></returns>
		private IAction StandbyDetectedActionProc(IStore<State> store, Dispatcher next, StandbyDetectedAction sd)
		{
			// A MAC address without a protocol is ignored.
			var protocol = _cameraProtocolFactory.GetCameraProtocol(sd.MacAddress);
			if (protocol != null)
			{
				// Standby, SwitchStandby and SwitchIdle need a video-less session, so a full
				// session is cancelled and reopened as video-less. For example, Standby reported
				// while a video-less session is already open matches neither branch and changes
				// nothing.
				if ((sd.StandbyStatus == Status.Standby ||
					 sd.StandbyStatus == Status.SwitchStandby ||
					 sd.StandbyStatus == Status.SwitchIdle) &&
					!protocol.IsVideoLessSession())
				{
					lock (_tokenLock)
					{
						if (_tokenTable.ContainsKey(sd.MacAddress))
						{
							// Removing the entry is required, because FetchInformationAsync
							// returns immediately while the MAC address is still in the table.
							_tokenTable[sd.MacAddress].Cancel();
							_tokenTable[sd.MacAddress].Dispose();
							_tokenTable.Remove(sd.MacAddress);
						}
					}

					FetchInformationAsync(next, sd.MacAddress, store, true);
				}
				else if (sd.StandbyStatus == Status.Idle && protocol.IsVideoLessSession())
				{
					lock (_tokenLock)
					{
						if (_tokenTable.ContainsKey(sd.MacAddress))
						{
							_tokenTable[sd.MacAddress].Cancel();
							_tokenTable[sd.MacAddress].Dispose();
							_tokenTable.Remove(sd.MacAddress);
						}
					}

					FetchInformationAsync(next, sd.MacAddress, store, false);
				}
			}

			// Returns the action without calling next, so StandbyDetectedAction never reaches
			// later middleware or the reducer.
			return sd;
		}

		/// <summary>
		/// カメラのコネクション完了時のアクションのミドルウェアの実装
		/// </summary>
		/// <param name="store"></param>
		/// <param name="next"></param>
		/// <param name="cc"></param>
		/// <returns></returns>
		private CameraConnectionCompletedAction CameraConnectionCompleteActionProc(IStore<State> store, Dispatcher next, CameraConnectionCompletedAction cc)
		{
			next(cc);
			// An Idle camera gets a full session; any other standby status opens a video-less one.
			FetchInformationAsync(next, cc.MacAddress, store, cc.StandbyStatus != Status.Idle);
			return cc;
		}

		/// <summary>
		/// カメラから情報を非同期で取得します。
		/// </summary>
		/// <param name="next"></param>
		/// <param name="macAddress"></param>
		/// <param name="store"></param>
		private async void FetchInformationAsync(Dispatcher next, string macAddress, IStore<State> store, bool videoLessSesstion = true)
		{
			// The check and the later insertion are separate lock sections, with awaits between
			// them.
			lock (_tokenLock)
			{
				if (_tokenTable.ContainsKey(macAddress))
				{
					return;
				}
			}

			var p = _cameraProtocolFactory.GetCameraProtocol(macAddress);
			if (p == null)
			{
				// A missing protocol is reported as a failure on the captured context.
				_context.Post(_ => { next(new FailedFetchInformtionAction { MacAddress = macAddress }); }, null);
				return;
			}

			// Any existing session is closed and its result disposed before a new one is opened.
			if (p.GetSessionId() != null)
			{
				using (await p.CloseSession())
				{

				}
			}

			OpenResult result;

			if (videoLessSesstion)
			{
				result = await p.OpenVideoLessSession(true);
			}
			else
			{
				result = await p.OpenSession();
			}

			// FetchResult is disposed on every path leaving this block, including the early
			// returns.
			using (result.FetchResult)
			{
				if (!result.FetchResult.IsSuccess)
				{
					_context.Post(_ =>
					{
						next(new FailedFetchInformtionAction { MacAddress = macAddress });
					}, null);
					return;
				}

				// A session that opened but is not enabled is closed again and reported as a
				// failure.
				if (!result.IsEnabled)
				{
					using (await p.CloseSession())
					{
						_context.Post(_ => { next(new FailedFetchInformtionAction { MacAddress = macAddress }); }, null);
						return;
					}
				}

				if (!videoLessSesstion)
				{
					// Only a full session announces itself, and it does so through the full store
					// rather than next.
					_store?.Dispatch(new SessionOpenedAction
					{
						MacAddress = macAddress
					});
				}

				var source = new CancellationTokenSource();
				var token = source.Token;
				
				// Registering the source marks this MAC address as polling, so cancellers
				// elsewhere can find it.
				lock (_tokenLock)
				{
					if (_tokenTable.TryGetValue(macAddress, out var previous))
					{
						previous.Cancel();
						previous.Dispose();
					}
					_tokenTable[macAddress] = source;
				}

				Logger.Info(macAddress + ", Start info polling.");

				// If the protocol was removed while the session was opening, polling is not
				// started.
				if (token.IsCancellationRequested || !_cameraProtocolFactory.ExistsCameraProtocol(macAddress))
				{
					ReleaseOwnSource();
					if (!token.IsCancellationRequested)
					{
						CloseSession(p);
					}
					return;
				}
				// The callback handles three cases. On success it posts extraction to the context;
				// if the token was cancelled it disposes and drops the table entry when its own
				// entry is still present; on any other failure it posts FailedFetchInformtionAction.
				p.GetInformation((isSuccess, rawValues) =>
				 {
					 if (!token.IsCancellationRequested && isSuccess)
					 {
						 _context.Post(_ =>
						 {
							 ExtractInfoValues(p, rawValues, next, store);
						 }, null);
					 }
					 else if (token.IsCancellationRequested)
					 {
						 ReleaseOwnSource();
					 }
					 else
					 {
						 _context.Post(_ =>
						 {
							 next(new FailedFetchInformtionAction { MacAddress = macAddress });
						 }, null);
					 }
				 }, token);

				// Disposes and drops this MAC's table entry only while it is still this poll's own
				// source; one that a newer poll has put in its place is left alone.
				void ReleaseOwnSource()
				{
					lock (_tokenLock)
					{
						if (_tokenTable.TryGetValue(macAddress, out var current) && current == source)
						{
							_tokenTable.Remove(macAddress);
							source.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// すべてのカメラとのセッションを切断します。
		/// </summary>
		private void CloseSessionAllCamera()
		{
			// Under the lock, each poll is cancelled, its session closed and its source disposed.
			// Then all protocols and table entries are cleared at once, so nothing is removed from
			// the dictionary while it is being enumerated.
			lock (_tokenLock)
			{
				foreach (var kv in _tokenTable)
				{
					kv.Value?.Cancel();

					if (kv.Key != null)
					{
						var protocol = _cameraProtocolFactory.GetCameraProtocol(kv.Key);
						if (protocol != null)
						{
							CloseSession(protocol);
						}
					}

					kv.Value?.Dispose();
				}

				_cameraProtocolFactory.ClearCameraProtocols();
				_tokenTable.Clear();
			}
		}

		/// <summary>
		/// 指定したカメラとのセッションを切断します。
		/// </summary>
		/// <param name="macAddressList"></param>
		private void CloseSessionCameraList(List<string> macAddressList)
		{
			// Holds the lock for the whole list, so no poll callback can change the table partway
			// through.
			lock (_tokenLock)
			{
				foreach (var mac in macAddressList)
				{
					// MACアドレスリストからMACアドレスが削除された時にダイアログが表示されるのを防ぐ
					if (_tokenTable.ContainsKey(mac))
					{
						_tokenTable[mac].Cancel();
						_tokenTable[mac].Dispose();
						_tokenTable.Remove(mac);

						var protocol = _cameraProtocolFactory.GetCameraProtocol(mac);
						if (protocol != null)
						{
							CloseSession(protocol);
						}
					}

					// The protocol is removed even when the camera was not polling.
					if (_cameraProtocolFactory.ExistsCameraProtocol(mac))
					{
						_cameraProtocolFactory.RemoveCameraProtocol(mac);
					}
				}
			}
		}

		/// <summary>
		/// 指定したカメラとのセッションを切断します（<see cref="CameraProtocol"/> は削除しません）。
		/// </summary>
		/// <param name="macAddress"></param>
		private void CloseSessionCameraNoRemoveCameraProtocol(string macAddress)
		{
			lock (_tokenLock)
			{
				if (_tokenTable.ContainsKey(macAddress))
				{
					// Cancelling before the close lets a late poll callback see the cancellation
					// and skip dispatching; the source is disposed and removed only after the
					// close has been started.
					_tokenTable[macAddress].Cancel();
					var protocol = _cameraProtocolFactory.GetCameraProtocol(macAddress);
					if (protocol != null)
					{
						CloseSession(protocol);
					}

					_tokenTable[macAddress].Dispose();
					_tokenTable.Remove(macAddress);
				}
			}
		}
	}
}
