/*
 * Keeps one cancellable live-picture feed per camera MAC address, driven by Redux actions that
 * pass through this middleware. SessionOpenedAction starts a feed and registers a
 * CancellationTokenSource for it in a shared table. Disconnection, removal, standby, stop-polling,
 * indefinite-state, window-closing and device-setting-import actions cancel table entries and drop
 * them. An FPS change cancels every feed and restarts the same set. The feed callback turns frames
 * into ImageFetchedAction and ImageFetchingAction, and turns a failure not explained by standby
 * into FetchImageFailedAction plus a DisconnectionDetectedAction, which comes back through this
 * middleware and stops the feed.
 */
#pragma warning disable CA1416

namespace RoleSettingApp.Models.Middlewares
{
    using NLog;
    using Redux;
    using RoleSettingApp.Actions;
    using RoleSettingApp.Models.States;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows.Media.Imaging;
    using Action = System.Action;

    public class VideoMiddleware
    {
        private readonly ICameraProtocolFactory _cameraProtocolFactory;
        /// <summary>
        /// Maps a camera MAC address to the source whose token stops that camera's feed; every path
        /// that cancels an entry also disposes and removes it, so a present key means a feed was
        /// started here and not yet stopped.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource?> _videoTokenTable = new Dictionary<string, CancellationTokenSource?>();
        private readonly SynchronizationContext? _context = SynchronizationContext.Current;
        /// <summary>
        /// Guards _videoTokenTable; every read or write of the table, including from feed callbacks
        /// that dispatch back into this middleware, takes this lock.
        /// </summary>
        private readonly object _tokenLock = new object();

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public VideoMiddleware(ICameraProtocolFactory cameraProtocolFactory)
        {
            this._cameraProtocolFactory = cameraProtocolFactory;
        }

        /// <summary>
        /// Builds the middleware in the store =&gt; next =&gt; action shape. Recognised actions
        /// first update the feed table and are then handed to next, except SessionOpenedAction.
        /// Anything else goes straight to next unchanged.
        /// </summary>
        public Func<Redux.Dispatcher, Redux.Dispatcher> FetchImage(IStore<State> store)
        {
            return next =>
            {
                return action =>
                {
                    // Arms are tried top to bottom, so an action matching more than one pattern,
                    // such as a type that implements IStopPollingRequestAction and also matches an
                    // earlier arm, is handled only by the first arm it matches.
                    return action switch
                    {
                        MainWindowClosingAction mwc     => this.MainWindowClosingActionProc(next, mwc),
                        DisconnectionDetectedAction dd  => this.DisconnectionDetectedActionProc(next, dd),
                        ConnectedCameraRemovedAction cr => this.ConnectedCameraRemovedActionProc(next, cr),
                        StandbyDetectedAction sd        => this.StandbyDetectedActionProc(store, next, sd),
                        IStopPollingRequestAction sp    => this.IStopPollingRequestActionProc(next, sp),
                        StateBecameIndefiniteAction sb  => this.StateBecameIndefiniteActionProc(next, sb),
                        SessionOpenedAction ss          => this.SessionOpenedActionProc(store, next, ss),
                        PollingStopSucceededAction pss  => this.PollingStopSucceededActionProc(next, pss),
                        FpsLimitedSettingAction fl      => this.FpsLimitedSettingActionProc(store, next, fl),
                        _ => next(action),
                    };
                };
            };
        }

        private IAction MainWindowClosingActionProc(
            Redux.Dispatcher next,
            MainWindowClosingAction mwc)
        {
            // Stops every feed before the close action reaches the reducers, so callbacks that run
            // afterwards see a cancelled token and dispatch nothing.
            this.AllDeleteToken();

            return next(mwc);
        }

        private IAction PollingStopSucceededActionProc(
            Redux.Dispatcher next,
            PollingStopSucceededAction pss)
        {
            // Only a stop that imports device settings clears all feeds; other successful polling
            // stops pass through with the table unchanged.
            if (pss.DoesImportDeviceSetting)
            {
                this.AllDeleteToken();
            }

            return next(pss);
        }

        private IAction FpsLimitedSettingActionProc(
            IStore<State> store,
            Redux.Dispatcher next,
            FpsLimitedSettingAction fl)
        {
            // The keys are copied first because AllDeleteToken empties the table that the restart
            // loop needs to know about.
            List<string> macAddresses = this.GetActiveMacAddresses();

            this.AllDeleteToken();

            // Each camera is restarted with the new FPS flag. StartFetchingImage returns quietly
            // for cameras no longer Connectable or without a protocol, so if feeds ran for A and B
            // and B is now in standby, only A comes back.
            foreach (var macAddress in macAddresses)
            {
                try
                {
                    this.StartFetchingImage(store, next, macAddress, fl.IsFpsLimited);
                }
                catch (Exception ex)
                {
                    // A failed restart is logged and does not stop the remaining cameras from
                    // restarting.
                    Logger.Error(ex, "Failed to restart video fetching for " + macAddress);
                }
            }

            return next(fl);
        }

        private List<string> GetActiveMacAddresses()
        {
            lock (this._tokenLock)
            {
                // ToList copies the keys while the lock is held, so the caller can iterate even
                // after the table changes.
                return this._videoTokenTable.Keys.ToList();
            }
        }

        private IAction ConnectedCameraRemovedActionProc(
            Redux.Dispatcher next,
            ConnectedCameraRemovedAction ccr)
        {
            lock (this._tokenLock)
            {
                // One action can name several MACs; MACs with no running feed are ignored.
                foreach (var macAddress in ccr.MacAddressList)
                {
                    if (this._videoTokenTable.TryGetValue(macAddress, out var cts))
                    {
                        cts.Cancel();
                        cts.Dispose();
                        this._videoTokenTable.Remove(macAddress);
                    }
                }
            }

            return next(ccr);
        }

        private IAction DisconnectionDetectedActionProc(
            Redux.Dispatcher next,
            DisconnectionDetectedAction dd)
        {
            lock (this._tokenLock)
            {
                // Cancelling makes the feed callback ignore any further results for this camera.
                // The failure path in FetchVideoStream also ends here, through store.Dispatch.
                if (this._videoTokenTable.TryGetValue(dd.MacAddress, out var cts))
                {
                    cts.Cancel();
                    cts.Dispose();
                    this._videoTokenTable.Remove(dd.MacAddress);
                }
            }

            return next(dd);
        }

        private IAction StandbyDetectedActionProc(
            IStore<State> store,
            Redux.Dispatcher next,
            StandbyDetectedAction sd)
        {
            // Only these three standby-like statuses stop the feed; any other status passes
            // through without changing the table, and this handler never restarts a feed.
            if (sd.StandbyStatus == Standby.Status.Standby
                || sd.StandbyStatus == Standby.Status.SwitchIdle
                || sd.StandbyStatus == Standby.Status.SwitchStandby)
            {
                this.DeleteToken(sd.MacAddress);
            }

            return next(sd);
        }

        private IAction IStopPollingRequestActionProc(
            Redux.Dispatcher next,
            IStopPollingRequestAction sp)
        {
            lock (this._tokenLock)
            {
                if (this._videoTokenTable.TryGetValue(sp.MacAddress, out var cts))
                {
                    cts.Cancel();
                    cts.Dispose();
                    this._videoTokenTable.Remove(sp.MacAddress);
                }
            }

            return next(sp);
        }

        private IAction StateBecameIndefiniteActionProc(
            Redux.Dispatcher next,
            StateBecameIndefiniteAction sb)
        {
            lock (this._tokenLock)
            {
                foreach (var macAddress in sb.MacAddressList)
                {
                    if (this._videoTokenTable.TryGetValue(macAddress, out var cts))
                    {
                        cts.Cancel();
                        cts.Dispose();
                        this._videoTokenTable.Remove(macAddress);
                    }
                }
            }

            return next(sb);
        }

        private IAction SessionOpenedActionProc(
            IStore<State> store,
            Redux.Dispatcher next,
            SessionOpenedAction ss)
        {
            // The FPS limit is read from the current application state at the moment the session
            // opens.
            bool isFpsLimited = store.GetState().ApplicationState.IsFpsLimited;
            this.StartFetchingImage(store, next, ss.MacAddress, isFpsLimited);

            // The action is returned without calling next, so later middleware and the reducers
            // never receive SessionOpenedAction.
            return ss;
        }

        /// <summary>
        /// Same cancel, dispose and remove sequence as the action handlers, but it also logs the
        /// stop; a MAC with no entry does nothing.
        /// </summary>
        private void DeleteToken(string mac)
        {
            lock (this._tokenLock)
            {
                if (this._videoTokenTable.ContainsKey(mac))
                {
                    Logger.Info("Stop fetch video, " + mac);
                    this._videoTokenTable[mac]!.Cancel();
                    this._videoTokenTable[mac]!.Dispose();
                    this._videoTokenTable.Remove(mac);
                }
            }
        }

        private void AllDeleteToken()
        {
            lock (this._tokenLock)
            {
                // Null entries are skipped when cancelling, but Clear still removes them along
                // with the rest.
                foreach (var cts in this._videoTokenTable.Values.Where(v => v != null))
                {
                    cts!.Cancel();
                    cts.Dispose();
                }

                this._videoTokenTable.Clear();
            }
        }

        private void StartFetchingImage(
            IStore<State> store,
            Redux.Dispatcher next,
            List<string> macAddresses,
            bool isFpsLimited)
        {
            lock (this._tokenLock)
            {
                // Start processing for macAddresses that don't have a token
                foreach (var camera in store.GetState().DeviceState.Cameras
                    .Where(d => macAddresses.Contains(d.MacAddressFromDevice))
                    .Where(d => !this._videoTokenTable.ContainsKey(d.MacAddressFromDevice))
                    .ToList())
                {
                    if (!string.IsNullOrEmpty(camera.MacAddressFromDevice))
                    {
                        this.StartFetchingImage(store, next, camera.MacAddressFromDevice, isFpsLimited);
                    }
                }
            }

            // Stop processing for macAddresses that have a token
            lock (this._tokenLock)
            {
                foreach (string key in this._videoTokenTable.Keys
                .Where(key => !macAddresses.Contains(key))
                .ToList())
                {
                    this._videoTokenTable[key].Cancel();
                    this._videoTokenTable[key].Dispose();
                    this._videoTokenTable.Remove(key);
                }
            }
        }

        /// <summary>
        /// Starts a feed for one MAC only when a protocol exists and the camera is in the
        /// Connectable state. The camera is looked up in both the ordinary and the overhead lists.
        /// Every other case returns without touching the table.
        /// </summary>
        private void StartFetchingImage(
            IStore<State> store,
            Redux.Dispatcher next,
            string? macAddress,
            bool isFpsLimited)
        {
            if (macAddress is null)
                return;

            var detector = this._cameraProtocolFactory.GetCameraProtocol(macAddress);

            if (detector == null)
                return;

            var cameraState = store.GetState().DeviceState;
            // The first camera whose device MAC matches wins, whichever list it comes from.
            Camera? camera = cameraState.Cameras.Concat(cameraState.OverheadCameras)
                .FirstOrDefault(c => c.MacAddressFromDevice == macAddress);
            var state = camera?.State;

            if (state == null)
                return;

            if (state == CameraState.Connectable)
            {
                // The source is created before the lock is taken and is disposed again if a
                // running feed already owns this MAC.
                var cts = new CancellationTokenSource();
                var token = cts.Token;

                lock (this._tokenLock)
                {
                    // An uncancelled entry means a feed is already running, so no second feed
                    // starts; an entry already marked cancelled is replaced. For example, two
                    // SessionOpenedActions for one MAC start only one feed.
                    if (this._videoTokenTable.TryGetValue(macAddress, out var existingCts))
                    {
                        if (existingCts.IsCancellationRequested)
                        {
                            existingCts.Cancel();
                            existingCts.Dispose();
                            this._videoTokenTable.Remove(macAddress);
                        }
                        else
                        {
                            cts.Dispose();
                            return;
                        }
                    }

                    this._videoTokenTable[macAddress] = cts;
                }

                // The feed is launched after the lock is released, so the lock is never held while
                // the detector runs.
                Logger.Info("Start fetch video, " + macAddress);
                this.FetchVideoStream(store, next, macAddress, isFpsLimited, token);
            }
        }

        /// <summary>
        /// Gives the detector a callback that reports results as actions and reports nothing once
        /// the token is cancelled.
        /// </summary>
        private void FetchVideoStream(
            IStore<State> store,
            Redux.Dispatcher next,
            string macAddress,
            bool isFpsLimited,
            CancellationToken token)
        {
            bool isTokenCancelled = token.IsCancellationRequested;

            bool existsCameraProtocol = this._cameraProtocolFactory.ExistsCameraProtocol(macAddress);

            // Returns early if the feed was cancelled between registration and this call, or the
            // camera's protocol no longer exists.
            if (isTokenCancelled || !existsCameraProtocol)
                return;

            var detector = this._cameraProtocolFactory.GetCameraProtocol(macAddress);

            Action<bool, BitmapImage?, bool> callback = (bool isSuccess, BitmapImage? image, bool isStandby) =>
            {
                // The token is re-read on every call because it can be cancelled after the feed
                // starts; with a cancelled token the callback does nothing.
                isTokenCancelled = token.IsCancellationRequested;
                if (!isTokenCancelled && isSuccess)
                {
                    // Frames go through next rather than store.Dispatch, so they skip this
                    // middleware and any before it; each frame is followed by an
                    // ImageFetchingAction.
                    next(new ImageFetchedAction
                    {
                        MacAddress = macAddress,
                        Image = image
                    });

                    next(new ImageFetchingAction
                    {
                        MacAddress = macAddress,
                    });

                    return;
                }

                if (!isTokenCancelled)
                {
                    DeviceState cameraState = store.GetState().DeviceState;
                    Camera? camera = cameraState.Cameras.Concat(cameraState.OverheadCameras)
                        .FirstOrDefault(c => c.MacAddressFromDevice == macAddress);

                    // A failure counts as a lost connection only if the camera is still listed,
                    // the store does not show it in a standby-like state, and the detector did not
                    // flag standby. Otherwise the failure is dropped silently.
                    if (camera is not null
                        && camera.State is not CameraState.Standby
                        && camera.State is not CameraState.SwitchIdle
                        && camera.State is not CameraState.SwitchStandby
                        && !isStandby)
                    {
                        next(new FetchImageFailedAction { MacAddress = macAddress });
                        // Sent through the whole store, so this middleware's own
                        // DisconnectionDetectedAction handler cancels and removes this feed's
                        // token.
                        store.Dispatch(new DisconnectionDetectedAction { MacAddress = macAddress });
                    }

                    return;
                }
            };

            detector?.FetchVideoStream(callback, isFpsLimited, token);
        }
    }
}
