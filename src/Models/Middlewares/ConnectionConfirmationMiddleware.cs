/*
 * Watches camera reachability from inside the Redux dispatch pipeline. Completed connections,
 * restored camera lists and recovery actions start a loop for each MAC that checks the camera once
 * a second. When a check fails, the loop ends, a disconnection is dispatched, and a one-shot
 * reconnect watch waits for the camera to answer again. The watch's success dispatches
 * CameraConnectionCompletedAction, which restarts the loop. Running loops and watches are kept in
 * two MAC-keyed tables of cancellation sources, each behind its own lock, and camera removal,
 * window closing and device-setting import empty them. Actions that follow background work are
 * posted to the captured SynchronizationContext, so they reach the next dispatcher on that
 * context's thread.
 */
using Redux;
using System.Threading;
using RoleSettingApp.Actions;
using RoleSettingApp.Models.States;
using System.Collections.Generic;
using NLog;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace RoleSettingApp.Models.Middlewares
{
    public class ConnectionConfirmationMiddleware
    {
        /// <summary>
        /// Stripped from MACs in IPv4 confirmation results, e.g. a protocol MAC "tmp_X" is reported
        /// as "X"; Replace removes every occurrence, not only a leading one.
        /// </summary>
        private const string TmpMacPrefix = "tmp_";
        private readonly object _tokenLock = new();
        private readonly object _pollingLock = new();
        /// <summary>
        /// Captured when the middleware is built, so it must be built on the thread whose context
        /// should run the posted dispatches; every Post below goes there.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        /// <summary>
        /// Reconnect watches started by MonitorAliveAsync, keyed by MAC and guarded by _tokenLock;
        /// an entry makes a second watch request for the same MAC return at once.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> _tokenTable = [];
        /// <summary>
        /// Alive polling loops started by ConfirmAliveAsync, keyed by MAC and guarded by
        /// _pollingLock; an entry means a loop is running and makes later start requests for that
        /// MAC return at once.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> _pollingTable = [];
        private readonly ICameraProtocolFactory _cameraProtocolFactory;
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public ConnectionConfirmationMiddleware(ICameraProtocolFactory cameraProtocolFactory)
        {
            _cameraProtocolFactory = cameraProtocolFactory;
        }

        /// <summary>
        /// Given the next dispatcher, returns a dispatcher that starts or stops the background
        /// checks for certain actions and forwards every action to next, some inline and some
        /// posted to the captured context.
        /// </summary>
        public Func<Dispatcher, Dispatcher> ConfirmConnection(IStore<State> store)
        {
            return next => new Dispatcher(action =>
            {
                switch (action)
                {
                    case IPollingFailedAction ipfa:
                        // The failing MAC is looked up first among Cameras and then among
                        // OverheadCameras; the overhead flag is set even when the second lookup
                        // also finds nothing, but then id stays null and no watch starts.
                        var camera = store.GetState().DeviceState.Cameras.FirstOrDefault(c => c.MacAddressFromDevice == ipfa.MacAddress);
                        var id = camera?.Id;
                        var isOverheadCamera = false;
                        if (!id.HasValue)
                        {
                            id = store.GetState().DeviceState.OverheadCameras.FirstOrDefault(c => c.MacAddressFromDevice == ipfa.MacAddress)?.Id;
                            isOverheadCamera = true;
                        }

                        // The action is queued for next rather than forwarded inline, and the
                        // action itself is returned instead of next's result.
                        _context.Post(_ => { next(action); }, null);

                        // 接続確認シーケンス
                        if (id.HasValue)
                        {
                            // When the camera answers, the watch's CameraConnectionCompletedAction
                            // comes back through this dispatcher and restarts polling.
                            MonitorAliveAsync(ipfa.MacAddress, store, (int)id, isOverheadCamera);
                        }
                        return action;

                    case IWindowClosingAction:
                        // Both tables are cancelled and emptied before the closing action is
                        // passed on.
                        StopMonitoring();
                        StopPollingAll();
                        _context.Post(_ => { next(action); }, null);
                        return action;

                    case PollingStopSucceededAction pssa:
                        // Only an import of device settings stops every check; the action is
                        // forwarded inline either way.
                        if (pssa.DoesImportDeviceSetting)
                        {
                            StopMonitoring();
                            StopPollingAll();
                        }
                        return next(action);

                    case CameraListRestoredAction crca:
                        // Forwarded inline first, so the restored list has reached next before any
                        // polling for it starts.
                        next(action);
                        foreach (var mac in crca.MacAddresses)
                        {
                            ConfirmAliveAsync(mac, store, next); // 接続確認 開始
                        }
                        return action;

                    case ResumePollingAfterRecoveryAction rpara:
                        _context.Post(_ => { next(action); }, null);
                        ConfirmAliveAsync(rpara.MacAddress, store, next); // 接続確認 再開
                        return action;

                    case ConnectedCameraRemovedAction cdaa:
                        // Cancels any reconnect watch and polling loop for the removed MACs before
                        // passing the removal on; MACs with no entry are skipped.
                        CancelMonitorAlive(cdaa.MacAddressList);
                        StopPollingMulti(cdaa.MacAddressList);
                        return next(action);

                    case StandbyUpdatedAction sua:
                        // Primary Camera
                        ConfirmConnectionAsync(sua.MacAddress, next);

                        //　EdgeBoxに接続可否を確認してもらう間だけ禁止する必要は必ずしもないので呼び出しが早くなる
                        _context.Post(_ => { next(action); }, null);
                        return action;

                    case CameraConnectionCompletedAction ccc:
                        // Passed on inline, then the polling loop for the MAC begins; if a loop is
                        // already running for that MAC, the start does nothing.
                        next(action);
                        ConfirmAliveAsync(ccc.MacAddress, store, next); // 接続確認 開始
                        return action;

                    default:
                        return next(action);
                }
            });
        }

        /// <summary>
        /// Runs the alive loop for one MAC until it is cancelled, until the factory no longer has a
        /// protocol for the MAC, or until a check fails. A MAC with no protocol is reported at once
        /// as failed and disconnected. It is async void, so callers never wait for it.
        /// </summary>
        private async void ConfirmAliveAsync(string macAddress, IStore<State> store, Dispatcher next)
        {
            lock (_pollingLock)
                if (_pollingTable.ContainsKey(macAddress))
                {
                    return;
                }

            var protocol = _cameraProtocolFactory.GetCameraProtocol(macAddress);
            if (protocol == null)
            {
                Logger.Info($"{macAddress}, Cannot Start alive polling.");
                _context.Post(_ =>
                {
                    next(new FailedConfirmConnectionAction() { MacAddress = macAddress });
                    store.Dispatch(new DisconnectionDetectedAction() { MacAddress = macAddress });
                }, null);
                return;
            }

            CancellationTokenSource tokenSource = new();
            CancellationToken token = tokenSource.Token;

            // Registered before the loop starts, so the stop methods and any repeated start
            // request for this MAC see it.
            lock (_pollingLock) _pollingTable[macAddress] = tokenSource;

            Logger.Info($"{macAddress}, Start alive polling.");

            await Task.Run(async () =>
            {
                // Counts consecutive connection resets. One reset is retried at once, skipping the
                // delay, and a second in a row counts as a disconnection. Example: a reset takes
                // the count from 0 to 1 and retries; another reset finds 1 > 0, aborts and
                // reports.
                var socketErrorConnectionResetCount = 0;
                while (!token.IsCancellationRequested && _cameraProtocolFactory.ExistsCameraProtocol(macAddress))
                {
                    var monitorResult = await protocol.IsAlive(); // アライブ通信実行
                    var sessionId = protocol.GetSessionId();
                    if (monitorResult.IsSocketErrorConnectionReset)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error($"SocketError.ConnectionReset occured!!!!!! retryCount={socketErrorConnectionResetCount}");

                        if (socketErrorConnectionResetCount > 0)
                        {
                            // 切断認定時の処理を強制的に実行する
                            AliveloopAbort();
                            FailedConfirmConnectionAndDisconnectionDetection();
                            break;
                        }
                        ++socketErrorConnectionResetCount;

                        NLog.LogManager.GetCurrentClassLogger().Error($"SocketError.ConnectionReset occured!!!!!! continue");
                        continue;
                    }
                    else if (!monitorResult.IsSuccess || (!string.IsNullOrEmpty(sessionId) && !await protocol.IsAliveSession(sessionId)))
                    {
                        AliveloopAbort();
                        FailedConfirmConnectionAndDisconnectionDetection();
                        break;
                    }

                    // A clean check clears the reset streak, so single resets separated by
                    // successful checks never end the loop.
                    socketErrorConnectionResetCount = 0;

                    try
                    {
                        // Cancelling the source wakes this delay with TaskCanceledException; the
                        // while condition then sees the cancellation and ends the loop.
                        await Task.Delay(1000, token);
                    }
                    catch (TaskCanceledException)
                    {
                        Logger.Info($"[{macAddress}] Alive Polling Canceled.");
                        AliveloopAbort();
                    }
                }
            }, token);
            return;

            // Disposes and removes this MAC's polling entry if it is still this loop's own; when a
            // stop method has already removed or replaced it, nothing happens, so the source is not
            // disposed twice.
            void AliveloopAbort()
            {
                lock (_pollingLock)
                {
                    if (_pollingTable.TryGetValue(macAddress, out var value) && ReferenceEquals(value, tokenSource))
                    {
                        value.Dispose();
                        _pollingTable.Remove(macAddress);
                    }
                }
            }

            // On the captured context, looks the camera up again in the current state. It queues
            // FailedConfirmConnectionAction for next, starts the reconnect watch when the camera
            // is known, and dispatches DisconnectionDetectedAction through the whole store.
            void FailedConfirmConnectionAndDisconnectionDetection()
            {
                _context.Post(_ =>
                {
                    var state = store.GetState();
                    var deviceState = state.DeviceState;
                    var camera = deviceState.Cameras.FirstOrDefault(c => c.MacAddressFromDevice == macAddress);
                    var id = camera?.Id;

                    var isOverheadCamera = false;
                    if (!id.HasValue)
                    {
                        id = deviceState.OverheadCameras.FirstOrDefault(c => c.MacAddressFromDevice == macAddress)?.Id;
                        isOverheadCamera = true;
                    }

                    // Queued as its own callback, so it reaches next only after this callback,
                    // including the DisconnectionDetectedAction dispatch, has finished.
                    _context.Post(_ =>
                    {
                        next(new FailedConfirmConnectionAction() { MacAddress = macAddress });
                    }, null);

                    if (id.HasValue)
                    {
                        MonitorAliveAsync(macAddress, store, (int)id, isOverheadCamera);
                    }

                    // 切断検出
                    store.Dispatch(new DisconnectionDetectedAction() { MacAddress = macAddress });
                }, null);
            }
        }

        /// <summary>
        /// Under the lock, cancels, disposes and removes the polling entries for the listed MACs;
        /// cancelling wakes each loop's delay so the loop exits.
        /// </summary>
        private void StopPollingMulti(IEnumerable<string> macAddressList)
        {
            lock (_pollingLock)
            {
                foreach (var mac in macAddressList)
                {
                    if (_pollingTable.ContainsKey(mac))
                    {
                        _pollingTable[mac].Cancel();
                        _pollingTable[mac].Dispose();
                        _pollingTable.Remove(mac);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels and disposes every non-null polling source, then clears the table; each loop
        /// exits at its next delay or condition check.
        /// </summary>
        private void StopPollingAll()
        {
            lock (_pollingLock)
            {
                foreach (var token in _pollingTable)
                {
                    if (token.Value != null)
                    {
                        token.Value.Cancel();
                        token.Value.Dispose();
                    }
                }
                _pollingTable.Clear();
            }
        }

        /// <summary>
        /// Starts one reconnect watch for a MAC: registers a cancellation source, awaits the
        /// protocol's alive call with its token, and on true removes the entry and dispatches
        /// CameraConnectionCompletedAction. A MAC already being watched, or one with no protocol,
        /// returns at once.
        /// </summary>
        private async void MonitorAliveAsync(string macAddress, IStore<State> store, int id, bool isOverheadCamera)
        {
            lock (_tokenLock)
                if (_tokenTable.ContainsKey(macAddress))
                {
                    return;
                }

            CameraProtocol protocol = _cameraProtocolFactory.GetCameraProtocol(macAddress);
            if (protocol != null)
            {
                CancellationTokenSource tokenSource = new();
                CancellationToken token = tokenSource.Token;

                lock (_tokenLock) _tokenTable[macAddress] = tokenSource;

                if (await protocol.IsAlive(token) == true)
                {
                    lock (_tokenLock)
                    {
                        if (_tokenTable.ContainsKey(macAddress))
                        {
                            _tokenTable[macAddress].Dispose();
                            _tokenTable.Remove(macAddress);
                        }
                    }

                    // Dispatched through the store rather than next, so the action passes every
                    // middleware again, including this one, where it restarts polling.
                    store.Dispatch(new CameraConnectionCompletedAction()
                    {
                        Id = id,
                        MacAddress = macAddress,
                        IsOverheadCamea = isOverheadCamera,
                    });
                }
            }
        }

        /// <summary>
        /// Cancels and disposes every reconnect watch, then clears the table.
        /// </summary>
        private void StopMonitoring()
        {
            lock (_tokenLock)
            {
                foreach (var token in _tokenTable.Values)
                {
                    token.Cancel();
                    token.Dispose();
                }
                _tokenTable.Clear();
            }
        }

        private void CancelMonitorAlive(List<string> macList)
        {
            lock (_tokenLock)
            {
                foreach (var mac in macList)
                {
                    if (_tokenTable.ContainsKey(mac))
                    {
                        _tokenTable[mac].Cancel();
                        _tokenTable[mac].Dispose();
                        _tokenTable.Remove(mac);
                    }
                }
            }
        }

        /// <summary>
        /// Starts the IPv4 connection check on the thread pool and returns without waiting for it.
        /// </summary>
        private void ConfirmConnectionAsync(string mac, Dispatcher next)
        {
            Task.Run(async () => await ConfirmConnectionV4Async(mac, next));
        }

        /// <summary>
        /// Asks the protocol to reach its web app at its host over IPv4, then posts
        /// IPv4AddressConnectionConfirmedAction with the outcome. A MAC with no protocol is
        /// reported as unable to connect, with no network call.
        /// </summary>
        private async Task<bool> ConfirmConnectionV4Async(string mac, Dispatcher next)
        {
            var protocol = _cameraProtocolFactory.GetCameraProtocol(mac);
            if (protocol != null)
            {
                var isSuccess = await protocol.TrySettingWebApp(protocol.Host, ConnectionIpType.V4);
                _context.Post(_ =>
                {
                    next(new IPv4AddressConnectionConfirmedAction()
                    {
                        MacAddress = protocol.MacAddress.Replace(TmpMacPrefix, string.Empty),  // ← DangerousComment ツールチップ用にプレフィックスを残しておきたいので、ここで置き換える
                        CanConnect = isSuccess,
                    });
                }, null);
                return isSuccess;
            }
            else
            {
                _context.Post(_ =>
                {
                    next(new IPv4AddressConnectionConfirmedAction()
                    {
                        MacAddress = mac.Replace(TmpMacPrefix, string.Empty), // ← DangerousComment ツールチップ用にプレフィックスを残しておきたいので、ここで置き換える
                        CanConnect = false,
                    });
                }, null);
                return false;
            }
        }
    }
}
