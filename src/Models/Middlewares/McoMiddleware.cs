/*
 * Redux middleware that turns UI and lifecycle actions into HTTP work against the edge device,
 * then feeds the outcomes back into the store as new actions. FetchMco handles the connection
 * life. It builds the protocol object through the factory and runs a one-second status loop. When
 * status goes from Off to running, it runs a licence check, then a settings comparison with an
 * apply prompt, then starts the settings, analysis, licence and pose loops. Disconnect, import and
 * window closing cancel those loops through per-loop token sources and running flags. SendMco
 * turns edit requests into fire-and-forget sends, and results are posted through the
 * SynchronizationContext captured at construction.
 */
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using Redux;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RoleSettingApp.Properties;
using System;
using System.Diagnostics;
using System.Windows;
using NLog;
using Prism.Services.Dialogs;
using Microsoft.CSharp.RuntimeBinder;

namespace RoleSettingApp.Models.Middlewares
{
    /// <summary>
    /// Both middleware factories close over this instance's fields, so the loops started from
    /// FetchMco and the sends made for SendMco share one protocol from _edgeBoxProtocolFactory, one
    /// captured context and one set of dialog guards.
    /// </summary>
    public class McoMiddleware
    {
        /// <summary>
        /// Log lines are prefixed with the current protocol's Host; with no protocol the ?. yields
        /// null and the message simply starts with the comma.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Captured once in the constructor, so the instance must be created on the UI thread; on a
        /// thread with no context this is null and every _context.Post below would throw a
        /// NullReferenceException.
        /// </summary>
        private readonly SynchronizationContext _context;
        /// <summary>
        /// Millisecond budget for the single aliveness probe before an import comparison:
        /// VerifyEdgeBoxAliveAsync cancels GetMcoStatus after 100 ms, and a device that misses it
        /// makes the import finish without any sync.
        /// </summary>
        private readonly int _edgeBoxAliveTimeout;
        /// <summary>
        /// Same 100 ms budget, used by VerifyPrerequisitesAsync to cancel GetVerification.
        /// </summary>
        private readonly int _verifyPrerequisitesTimeout;

        private IDialogService _dialogService;
        /// <summary>
        /// Loop tasks are kept so StopAllPollingWaitUntilAllStopAsync can await the loops it has
        /// cancelled before reporting that polling stopped.
        /// </summary>
        private Task _statusTask;
        private Task _settingInformationTask;
        private Task _analysisInformationTask;
        private Task _licenseStatusTask;
        private Task _poseDeviceInformationTask;

        /// <summary>
        /// One source per loop. Each loop disposes its source and sets the field to null in its
        /// finally block, so callers cancel through ?.Cancel() and a fresh source is created before
        /// every restart.
        /// </summary>
        private CancellationTokenSource _statusTaskCancelTokenSource;
        private CancellationTokenSource _settingInformationTaskCancelTokenSource;
        private CancellationTokenSource _analysisInformationTaskCancelTokenSource;
        private CancellationTokenSource _poseDeviceInformationTaskCancelTokenSource;
        private CancellationTokenSource _licenseStatusTaskCancelTokenSource;

        /// <summary>
        /// Every request method fetches the protocol afresh with GetEdgeBoxProtocol and returns
        /// early when it is null, so a rebuilt protocol is picked up without restarting anything.
        /// </summary>
        private IEdgeBoxProtocolFactory _edgeBoxProtocolFactory;

        public McoMiddleware(IEdgeBoxProtocolFactory edgeBoxProtocolFactory, IDialogService dialogService)
        {
            _context = SynchronizationContext.Current;

            _edgeBoxAliveTimeout = 100;
            _verifyPrerequisitesTimeout = 100;

            _dialogService = dialogService;

            // Placeholder source so the field is not null before MainWindowLoadedActionProc
            // replaces it when it starts the status loop.
            _statusTaskCancelTokenSource = new CancellationTokenSource();

            _edgeBoxProtocolFactory = edgeBoxProtocolFactory;
        }

        /// <summary>
        /// Running flags: each loop sets its flag at the top of every pass, before its first await,
        /// and clears it in finally; StopAllPolling cancels a loop only when its flag is set, and
        /// the status flag keeps a second status loop from starting.
        /// </summary>
        private bool IsExecPollingMcoStatus { get; set; } = false;
        private bool IsExecPollingSettingInformation { get; set; } = false;
        private bool IsExecPollingAnalysisInformation { get; set; } = false;
        private bool IsExecPollingPoseDeviceInformation { get; set; } = false;
        private bool IsExecPollingLicenseStatus { get; set; } = false;

        /// <summary>
        /// Dialog guards: set before a message dialog is shown and cleared in that dialog's
        /// callback, so a check repeated while the dialog is still open does not stack a second
        /// copy of the same message.
        /// </summary>
        private bool IsLicenseExpiringSoonNotificationConfirming { get; set; }
        private bool IsLicenseInvalidNotificationConfirming { get; set; }
        private bool IsDifferenceNotificationConfirming { get; set; }
        private bool IsApiVersionMismatchNotificationConfirming { get; set; }

        /// <summary>
        /// Connection-lifecycle middleware in the Redux shape store =&gt; next =&gt; action. Each
        /// handler decides whether and when the action reaches next: StartStatusRequestedAction,
        /// ImportConfigReadyAction and EdgeBoxConnectedAction are returned without being passed on,
        /// while VerificationFetchingAction is passed on before its request starts. Any other
        /// action goes straight to next.
        /// </summary>
        public Func<Dispatcher, Dispatcher> FetchMco(IStore<State> store)
        {
            return next => action => action switch
            {
                MainWindowLoadedAction => MainWindowLoadedActionProc(store, next, action),
                StartStatusRequestedAction ssr => StartStatusRequestedActionProc(store, next, ssr),
                ImportConfigReadyAction icr => ImportConfigReadyActionProc(store, next, icr),
                EdgeBoxConnectedAction => EdgeBoxConnectedActionProc(store, next, action),
                EdgeBoxDisconnectedAction => EdgeBoxDisconnectedActionProc(next, action),
                MainWindowClosingAction => MainWindowClosingActionProc(next, action),
                ImportButtonClickedAction ibc => ImportButtonClickedActionProc(next, ibc),
                VerificationFetchingAction vpa => VerifyPrerequisitesActionProc(store, next, vpa),
                _ => next(action)
            };
        }

        /// <summary>
        /// Write-side middleware. Most matched requests start an unawaited send and pass the action
        /// on at once, so reducers see the request before the device answers; the answer arrives
        /// later as a SetCommandExecutedAction, ControlCommandExecutedAction or
        /// SetControlCommandExecutedAction posted through _context. The import-diff and
        /// connection-apply actions are the exceptions that are not forwarded here.
        /// </summary>
        public Func<Dispatcher, Dispatcher> SendMco(IStore<State> store)
        {
            return next => action => action switch
            {
                EdgeBoxStatusConfirmedResultedActions ebscr => EdgeBoxStatusConfirmedResultedActionProc(next, action, ebscr),
                EdgeBoxDiffDetectedOnImportAction ebddoi => EdgeBoxDiffDetectedOnImportActionProc(next, action, ebddoi),
                AfterSystemConnectionSettingsApplyBuutonClickedAction => AfterSystemConnectionSettingsApplyBuutonClickedActionProc(store, next, action),
                McoStartRequestedAction uc => McoStartRequestedActionProc(next, action, uc),
                MonitoringRoleSetChangedAction mc => MonitoringRoleSetChangedActionProc(next, action, mc),
                McoStopRequestedAction => McoStopRequestedActionProc(next, action),
                UpdateMcoCameraRequestedAction umc => UpdateMcoCameraRequestedActionProc(next, action, umc),
                UpdateOverheadCamerasRequestedAction uoc => UpdateOverheadCamerasRequestedActionProc(next, action, uoc),
                UpdateRoleSetsRequestedAction urs => UpdateRoleSetsRequestedActionProc(next, action, urs),
                UpdateVirtualCamerasRequestedAction uvc => UpdateVirtualCamerasRequestedActionProc(next, action, uvc),
                UpdateRolesRequestedAction ur => UpdateRolesRequestedActionProc(next, action, ur),
                UpdateMcoSettingsTallyLockRequestedAction ums => UpdateMcoSettingsTallyLockRequestedActionProc(next, action, ums),
                UpdateSystemTallyLockModeRequestedAction umsm => UpdateMcoSettingsTallyLockModeRequestedActionProc(next, action, umsm),
                UpdateMcoSettingsRetargetPolicyRequestedAction urp => UpdateMcoSettingsRetargetPolicyRequestedActionProc(next, action, urp),
                UpdateStageSettingsRequestedAction ucs => UpdateStageSettingsRequestedActionProc(next, action, ucs),
                UpdateNoTrackAreasRequestedAction una => UpdateNoTrackAreasRequestedActionProc(next, action, una),
                SetMarkerPointAction slp => SetLandmarkPointActionProc(next, action, slp),
                ExecuteCalibrationAction ec => ExecuteCalibrationActionProc(next, action, ec),
                RoleDetailFollowHeadVerticalOffsetChangedActions rdfhhe => UpdateRoleDetailFollowHeadVerticalOffsetProc(store, next, action, rdfhhe),
                RoleDetailFollowHeadHorizontalOffsetChangedActions rdfhho => UpdateRoleDetailFollowHeadHorizontalOffsetProc(store, next, action, rdfhho),
                RoleDetailFollowTargetSizeChangedActions rdfts => UpdateRoleDetailFollowTargetProc(store, next, action, rdfts),
                _ => next(action)
            };
        }

        /// <summary>
        /// First start: creates the protocol from the stored address, where a missing V4 address
        /// becomes an empty host string, and the stored port, then starts the status loop unless
        /// one is already running. PollingMcoStatusAsync is called directly rather than through
        /// Task.Run, so it runs on the dispatching thread until its first await and its later
        /// continuations return to that thread's context.
        /// </summary>
        private IAction MainWindowLoadedActionProc(IStore<State> store, Dispatcher next, IAction action)
        {
            if (!IsExecPollingMcoStatus)
            {
                SystemConnection systemConnection = store.GetState().ApplicationState.SystemConnection;
                _edgeBoxProtocolFactory.CreateEdgeBoxProtocol(systemConnection.Address?.V4 ?? string.Empty, (uint)systemConnection.PortNo);

                // A new source per start, because the previous loop disposed and cleared its own
                // source in its finally block.
                _statusTaskCancelTokenSource = new CancellationTokenSource();
                // PollingMcoStatusAsync sets IsExecPollingMcoStatus before its first await, so the
                // flag is already true when this call returns and a second loaded or start-status
                // action does not start another loop.
                _statusTask = PollingMcoStatusAsync(store, next, _statusTaskCancelTokenSource.Token);
            }

            return next(action);
        }

        /// <summary>
        /// Restarts the status loop with whatever protocol the factory already holds; unlike the
        /// loaded handler it does not rebuild the protocol, and the action is returned without
        /// reaching next.
        /// </summary>
        private IAction StartStatusRequestedActionProc(IStore<State> store, Dispatcher next, StartStatusRequestedAction ssr)
        {
            if (!IsExecPollingMcoStatus)
            {
                _statusTaskCancelTokenSource = new CancellationTokenSource();
                _statusTask = PollingMcoStatusAsync(store, next, _statusTaskCancelTokenSource.Token);
            }

            return ssr;
        }

        /// <summary>
        /// Starts an import comparison. When the import includes system information, the protocol
        /// is first rebuilt from the freshly imported address, so the probe and the fetch go to the
        /// new device. A device that does not answer within _edgeBoxAliveTimeout ends the import at
        /// once with ImportConfigSucceededAction. A live device goes on to
        /// HasDifferenceCheckAfterImportProcAsync, which either posts that action itself or raises
        /// EdgeBoxDiffDetectedOnImportAction.
        /// </summary>
        private IAction ImportConfigReadyActionProc(IStore<State> store, Dispatcher next, ImportConfigReadyAction icr)
        {
            if (icr.DoesImportSystemInformation)
            {
                SystemConnection systemConnection = store.GetState().ApplicationState.SystemConnection;
                _edgeBoxProtocolFactory.CreateEdgeBoxProtocol(systemConnection.Address?.V4 ?? string.Empty, (uint)systemConnection.PortNo);
            }

            // ContinueWith gets no scheduler argument, so the failure branch below hands its
            // action to _context rather than calling next where it runs.
            VerifyEdgeBoxAliveAsync().ContinueWith(t =>
            {
                if (t.Result.IsSuccess)
                {
                    // The returned task is discarded; the comparison reports only through the
                    // actions it raises, and its own catch turns any failure into
                    // ImportConfigSucceededAction.
                    _ = HasDifferenceCheckAfterImportProcAsync(store, next, icr);
                }
                else
                {
                    _context.Post(_ =>
                    {
                        next(new ImportConfigSucceededAction());
                    }, null);
                }
            });

            return icr;
        }

        /// <summary>
        /// Runs when the status loop sees the device come up. The licence check, settings
        /// comparison and loop start are chained so that a licence dialog is closed before the
        /// comparison starts. Unwrap makes the chain wait for the comparison's inner task before
        /// the loops start. ContinueWith runs its delegate whether the previous stage completed,
        /// faulted or was cancelled, so the loops start even if the comparison threw.
        /// </summary>
        private IAction EdgeBoxConnectedActionProc(IStore<State> store, Dispatcher next, IAction action)
        {
            LicenseCheckProcAsync(store, next)
            .ContinueWith(_ => HasDifferenceCheckProcAsync(store, next)).Unwrap()
            .ContinueWith(_ =>
            {
                // Fresh sources replace the ones LicenseCheckProcAsync and
                // HasDifferenceCheckProcAsync created for their one-off fetches. Task.Run puts
                // each loop on the thread pool, so its awaits do not resume on the UI thread and
                // every result it produces returns through _context.Post.
                _settingInformationTaskCancelTokenSource = new CancellationTokenSource();
                _settingInformationTask = Task.Run(() => PollingSettingInformationAsync(next, _settingInformationTaskCancelTokenSource.Token));
                _analysisInformationTaskCancelTokenSource = new CancellationTokenSource();
                _analysisInformationTask = Task.Run(() => PollingAnalysisInformationAsync(store, next, _analysisInformationTaskCancelTokenSource.Token));
                _licenseStatusTaskCancelTokenSource = new CancellationTokenSource();
                _licenseStatusTask = Task.Run(() => PollingLicenseStatusAsync(store, next, _licenseStatusTaskCancelTokenSource.Token));

                _poseDeviceInformationTaskCancelTokenSource = new CancellationTokenSource();
                _poseDeviceInformationTask = Task.Run(() => PollingPoseDeviceInformationAsync(store, next, _poseDeviceInformationTaskCancelTokenSource.Token));
            });

            return action;
        }

        /// <summary>
        /// Runs when the status loop sees the device go Off. Clearing the version-mismatch guard
        /// lets that warning appear again on the next connection. A blank licence is posted so the
        /// licence display is reset: NotRegistered, no feature, no model and default dates. The
        /// settings, analysis, licence and pose loops are cancelled, while the status loop keeps running
        /// so it can notice the device coming back.
        /// </summary>
        private IAction EdgeBoxDisconnectedActionProc(Dispatcher next, IAction action)
        {
            IsApiVersionMismatchNotificationConfirming = false;
            _context.Post(_ =>
            {
                next(new McoLicenseFetchedAction()
                {
                    LicenseStatus = new LicenseStatus()
                    {
                        FeatureType = FeatureType.None,
                        LicenseStatusType = LicenseStatusType.NotRegistered,
                        LicenseModelType = LicenseModelType.None,
                        LicenseStartDate = default,
                        LicenseEndDate = default
                    }
                });
            }, null);

            _settingInformationTaskCancelTokenSource?.Cancel();
            _analysisInformationTaskCancelTokenSource?.Cancel();
            _licenseStatusTaskCancelTokenSource?.Cancel();
            _poseDeviceInformationTaskCancelTokenSource?.Cancel();

            return next(action);
        }

        /// <summary>
        /// next(vpa) runs first so reducers can mark verification as in progress before the request
        /// starts. The outcome is posted later, either as VerificationFetchedAction, with a null
        /// value replaced by an empty Verification, or as VerificationFetchFailedAction when
        /// IsSuccess is false.
        /// </summary>
        private IAction VerifyPrerequisitesActionProc(IStore<State> store, Dispatcher next, VerificationFetchingAction vpa)
        {
            next(vpa);

            VerifyPrerequisitesAsync().ContinueWith(t =>
            {
                if (t.Result.IsSuccess)
                {
                    _context.Post(_ =>
                    {
                        next(new VerificationFetchedAction()
                        {
                            Verification = t.Result.Value ?? new Verification()
                        });
                    }, null);
                }
                else
                {
                    _context.Post(_ =>
                    {
                        next(new VerificationFetchFailedAction());
                    }, null);
                }
            });

            return vpa;
        }

        private async Task<VerificationResult> VerifyPrerequisitesAsync()
        {
            // Failure result (IsSuccess false, status 500, empty message and verification)
            // returned unchanged when the factory has no protocol, so callers see a failed fetch
            // instead of null.
            VerificationResult result = new VerificationResult(false, HttpStatusCode.InternalServerError, new ResponseMessage(), new Verification());

            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol != null)
            {
                // The verification request is cancelled after _verifyPrerequisitesTimeout
                // milliseconds.
                CancellationTokenSource verifyTimeoutCTS = new CancellationTokenSource(TimeSpan.FromMilliseconds(_verifyPrerequisitesTimeout));
                try
                {
                    result = await edgeBoxProtocol.GetVerification(verifyTimeoutCTS.Token);
                }
                catch (OperationCanceledException)
                {
                    // A device that misses the budget keeps the failure result.
                }
            }

            return result;
        }

        /// <summary>
        /// Only requests cancellation; the window closing goes ahead without waiting for the loops
        /// to leave.
        /// </summary>
        private IAction MainWindowClosingActionProc(Dispatcher next, IAction action)
        {
            StopAllPolling();

            return next(action);
        }

        /// <summary>
        /// The click is passed on at once. PollingStopSucceededAction, carrying
        /// DoesImportDeviceSetting, is posted only after the loop tasks awaited in
        /// StopAllPollingWaitUntilAllStopAsync have ended.
        /// </summary>
        private IAction ImportButtonClickedActionProc(Dispatcher next, ImportButtonClickedAction action)
        {
            _ = StopPollingAsync(next, action.DoesImportDeviceSetting);
            return next(action);
        }

        /// <summary>
        /// The operator chose to apply local settings after the connect-time comparison. Each
        /// category's local values and diff lists are sent as a separate unawaited task. The sends
        /// therefore run concurrently, finish in no fixed order and each report their own
        /// SetCommandExecutedAction. Unlike the import path, every category is started even when
        /// its lists are empty; empty modify lists are then skipped inside each update method.
        /// </summary>
        private IAction EdgeBoxStatusConfirmedResultedActionProc(Dispatcher next, IAction action, EdgeBoxStatusConfirmedResultedActions ebscr)
        {
            _ = UpdateOverheadCamerasAsync(next, ebscr.OverheadCameraModifyList, ebscr.OverheadCameraRemoveList);
            _ = UpdateRoleSetsAsync(next, ebscr.RoleSetModifyList, ebscr.RoleSetRemoveList);
            _ = UpdateVirtualCamerasAsync(next, ebscr.VirtualCameraModifyList, ebscr.VirtualCameraRemoveList);
            _ = UpdateRolesAsync(next, ebscr.RoleModifyList, ebscr.RoleRemoveList);
            _ = UpdateMcoCamerasAsync(next, ebscr.McoCameraModifyList, ebscr.McoCameraRemoveList);
            _ = UpdateStageSettingsAsync(next, ebscr.Stage);
            _ = UpdateNoTrackAreasAsync(next, ebscr.NoTrackAreas);
            _ = UpdateCalibrationAsync(next, ebscr.Calibration);
            // When the action carries no McoSettings, the default tally-lock mode and a new
            // RetargetPolicy are sent rather than nothing.
            _ = UpdateMcoSettingsTallyLockModeAsync(next, ebscr.McoSettings?.TallyLockMode ?? SystemTallyLockModeDefaults.DefaultValue);
            _ = UpdateMcoSettingsRetargetPolicyAsync(next, ebscr.McoSettings?.RetargetPolicy ?? new RetargetPolicy());

            return next(action);
        }

        /// <summary>
        /// The action is held back here and passed to next by UpdateDifferenceFromImportAsync only
        /// after every send it starts has finished.
        /// </summary>
        private IAction EdgeBoxDiffDetectedOnImportActionProc(Dispatcher next, IAction action, EdgeBoxDiffDetectedOnImportAction ebddoi)
        {
            _ = UpdateDifferenceFromImportAsync(next, action, ebddoi);
            return action;
        }

        /// <summary>
        /// Import-time counterpart of the confirmed-apply handler: a category is sent only when it
        /// has something to change. Null lists count as empty, because ?.Count &gt; 0 is false for
        /// null. A null Stage, NoTrackAreas or Calibration means the category was not selected for
        /// import. A null McoSettings means neither of its parts differed. Example: with two role
        /// ids to remove and nothing else, only UpdateRolesAsync runs, and the action is forwarded
        /// once it completes.
        /// </summary>
        private async Task UpdateDifferenceFromImportAsync(Dispatcher next, IAction action, EdgeBoxDiffDetectedOnImportAction ebddoi)
        {
            List<Task> tasks = new List<Task>();

            if (ebddoi.OverheadCameraModifyList?.Count > 0 || ebddoi.OverheadCameraRemoveList?.Count > 0)
            {
                tasks.Add(UpdateOverheadCamerasAsync(next, ebddoi.OverheadCameraModifyList, ebddoi.OverheadCameraRemoveList));
            }
            if (ebddoi.RoleSetModifyList?.Count > 0 || ebddoi.RoleSetRemoveList?.Count > 0)
            {
                tasks.Add(UpdateRoleSetsAsync(next, ebddoi.RoleSetModifyList, ebddoi.RoleSetRemoveList));
            }
            if (ebddoi.VirtualCameraModifyList?.Count > 0 || ebddoi.VirtualCameraRemoveList?.Count > 0)
            {
                tasks.Add(UpdateVirtualCamerasAsync(next, ebddoi.VirtualCameraModifyList, ebddoi.VirtualCameraRemoveList));
            }
            if (ebddoi.RoleModifyList?.Count > 0 || ebddoi.RoleRemoveList?.Count > 0)
            {
                tasks.Add(UpdateRolesAsync(next, ebddoi.RoleModifyList, ebddoi.RoleRemoveList));
            }
            if (ebddoi.McoCameraModifyList?.Count > 0 || ebddoi.McoCameraRemoveList?.Count > 0)
            {
                tasks.Add(UpdateMcoCamerasAsync(next, ebddoi.McoCameraModifyList, ebddoi.McoCameraRemoveList));
            }
            if (ebddoi.Stage != null)
            {
                tasks.Add(UpdateStageSettingsAsync(next, ebddoi.Stage));
            }
            if (ebddoi.NoTrackAreas != null)
            {
                tasks.Add(UpdateNoTrackAreasAsync(next, ebddoi.NoTrackAreas));
            }
            if (ebddoi.Calibration != null)
            {
                tasks.Add(UpdateCalibrationAsync(next, ebddoi.Calibration));
            }
            // McoSettings is null whenever neither tally-lock mode nor retarget policy differed,
            // so both of these sends are skipped together in that case.
            if (ebddoi.McoSettings?.TallyLockMode != null)
            {
                tasks.Add(UpdateMcoSettingsTallyLockModeAsync(next, ebddoi.McoSettings.TallyLockMode));
            }
            if (ebddoi.McoSettings?.RetargetPolicy != null)
            {
                tasks.Add(UpdateMcoSettingsRetargetPolicyAsync(next, ebddoi.McoSettings.RetargetPolicy));
            }

            // Reducers receive the action only after the device has been sent every change. An
            // update method that returns early for lack of a protocol still completes its task, so
            // this wait ends.
            await Task.WhenAll(tasks.Where(t => t != null));

            next(action);
        }

        /// <summary>
        /// Rebuilds the protocol from the newly applied address and port. Loops fetch the protocol
        /// from the factory on every pass, so they use the rebuilt one on their next iteration
        /// without a restart. The action is not passed to next.
        /// </summary>
        private IAction AfterSystemConnectionSettingsApplyBuutonClickedActionProc(IStore<State> store, Dispatcher next, IAction action)
        {
            SystemConnection systemConnection = store.GetState().ApplicationState.SystemConnection;
            _edgeBoxProtocolFactory.CreateEdgeBoxProtocol(systemConnection.Address?.V4 ?? string.Empty, (uint)systemConnection.PortNo);

            return action;
        }

        /// <summary>
        /// SendStart is async void, so the start request is still in flight when the action is
        /// passed on.
        /// </summary>
        private IAction McoStartRequestedActionProc(Dispatcher next, IAction action, McoStartRequestedAction uc)
        {
            SendStart(next, uc.ActiveRoleSet);
            return next(action);
        }

        /// <summary>
        /// The change is forwarded first, so the store holds the new role-set id. The device is
        /// then restarted with that id through the same set-then-start sequence as a start request.
        /// </summary>
        private IAction MonitoringRoleSetChangedActionProc(Dispatcher next, IAction action, MonitoringRoleSetChangedAction mc)
        {
            next(action);
            SendStart(next, new ActiveRoleSet() { Id = mc.Value });
            return action;
        }

        private IAction McoStopRequestedActionProc(Dispatcher next, IAction action)
        {
            // Stop is sent without awaiting; its outcome returns later as
            // ControlCommandExecutedAction.
            SendStop(next);
            return next(action);
        }

        private IAction UpdateMcoCameraRequestedActionProc(Dispatcher next, IAction action, UpdateMcoCameraRequestedAction umc)
        {
            // UpdateMcoCameraAsync is async void, so nothing can await it; its outcome only
            // appears as a later SetCommandExecutedAction.
            UpdateMcoCameraAsync(next, umc.Id, umc.Camera);
            return next(action);
        }

        private IAction UpdateOverheadCamerasRequestedActionProc(Dispatcher next, IAction action, UpdateOverheadCamerasRequestedAction uoc)
        {
            _ = UpdateOverheadCamerasAsync(next, uoc.ModifyList, uoc.RemoveList);
            return next(action);
        }

        private IAction UpdateRoleSetsRequestedActionProc(Dispatcher next, IAction action, UpdateRoleSetsRequestedAction urs)
        {
            _ = UpdateRoleSetsAsync(next, urs.ModifyList, urs.RemoveList);
            return next(action);
        }

        private IAction UpdateVirtualCamerasRequestedActionProc(Dispatcher next, IAction action, UpdateVirtualCamerasRequestedAction uvc)
        {
            _ = UpdateVirtualCamerasAsync(next, uvc.ModifyList, uvc.RemoveList);
            return next(action);
        }

        private IAction UpdateRolesRequestedActionProc(Dispatcher next, IAction action, UpdateRolesRequestedAction ur)
        {
            _ = UpdateRolesAsync(next, ur.ModifyList, ur.RemoveList);
            return next(action);
        }

        private IAction UpdateMcoSettingsTallyLockRequestedActionProc(Dispatcher next, IAction action, UpdateMcoSettingsTallyLockRequestedAction ums)
        {
            // The on/off tally lock goes through an async void method, while the mode and
            // retarget-policy updates return tasks that the import path can await.
            UpdateMcoSettingsTallyLockAsync(next, ums.TallyLock);
            return next(action);
        }

        private IAction UpdateMcoSettingsTallyLockModeRequestedActionProc(Dispatcher next, IAction action, UpdateSystemTallyLockModeRequestedAction umsm)
        {
            _ = UpdateMcoSettingsTallyLockModeAsync(next, umsm.TallyLockMode);
            return next(action);
        }

        private IAction UpdateMcoSettingsRetargetPolicyRequestedActionProc(Dispatcher next, IAction action, UpdateMcoSettingsRetargetPolicyRequestedAction urp)
        {
            _ = UpdateMcoSettingsRetargetPolicyAsync(next, urp.ModifyPolicy);
            return next(action);
        }

        private IAction UpdateStageSettingsRequestedActionProc(Dispatcher next, IAction action, UpdateStageSettingsRequestedAction ucs)
        {
            _ = UpdateStageSettingsAsync(next, ucs.Modify);
            return next(action);
        }

        private IAction UpdateNoTrackAreasRequestedActionProc(Dispatcher next, IAction action, UpdateNoTrackAreasRequestedAction una)
        {
            // A null or empty ModifyList causes no request; UpdateNoTrackAreasAsync then reports
            // its default success result.
            _ = UpdateNoTrackAreasAsync(next, una.ModifyList);
            return next(action);
        }

        private IAction ExecuteCalibrationActionProc(Dispatcher next, IAction action, ExecuteCalibrationAction ec)
        {
            // Distance, floor marker id and flip mode go to the device unchanged; the result
            // arrives as a SetCommandExecutedAction.
            ExecuteCalibrationAsync(next, ec.Distance, ec.FloorMarkerId, ec.FlipMode);
            return next(action);
        }

        private IAction SetLandmarkPointActionProc(Dispatcher next, IAction action, SetMarkerPointAction slp)
        {
            SetLandmarkPointAsync(next, slp.CameraId, slp.MarkerId, slp.IsOverheadCamera);
            return next(action);
        }

        /// <summary>
        /// Follow offsets reach the device only while the monitoring-setting tab is selected; on
        /// any other tab the change only goes through the store. The anonymous object nests the
        /// single changed field under follower. For example, Id 3 and Value 12 give
        /// SendRoleParam(3, new { follower = new { headVerticalOffset = 12 } }).
        /// </summary>
        private IAction UpdateRoleDetailFollowHeadVerticalOffsetProc(IStore<State> store, Dispatcher next, IAction action, RoleDetailFollowHeadVerticalOffsetChangedActions rdfhhe)
        {
            if (store.GetState().ApplicationState.MenuTabSelected == MenuTab.MonitoringSetting)
            {
                UpdateRoleParamAsync(next, rdfhhe.Id, new { follower = new { headVerticalOffset = rdfhhe.Value } });
            }

            return next(action);
        }

        /// <summary>
        /// Same tab gate as the vertical offset; the nested field is headHorizontalOffset.
        /// </summary>
        private IAction UpdateRoleDetailFollowHeadHorizontalOffsetProc(IStore<State> store, Dispatcher next, IAction action, RoleDetailFollowHeadHorizontalOffsetChangedActions rdfhho)
        {
            if (store.GetState().ApplicationState.MenuTabSelected == MenuTab.MonitoringSetting)
            {
                UpdateRoleParamAsync(next, rdfhho.Id, new { follower = new { headHorizontalOffset = rdfhho.Value } });
            }

            return next(action);
        }

        /// <summary>
        /// Same tab gate; the nested field is targetSize.
        /// </summary>
        private IAction UpdateRoleDetailFollowTargetProc(IStore<State> store, Dispatcher next, IAction action, RoleDetailFollowTargetSizeChangedActions rdfts)
        {
            if (store.GetState().ApplicationState.MenuTabSelected == MenuTab.MonitoringSetting)
            {
                UpdateRoleParamAsync(next, rdfts.Id, new { follower = new { targetSize = rdfts.Value } });
            }

            return next(action);
        }

        /// <summary>
        /// Cancels every loop, waits for the tracked loop tasks to end, then posts the completion
        /// action through _context, so the action is delivered on the captured context whichever
        /// thread finished the wait.
        /// </summary>
        private async Task StopPollingAsync(Dispatcher next, bool doesImportDeviceSetting)
        {
            await StopAllPollingWaitUntilAllStopAsync();

            _context.Post(_ =>
            {
                next(new PollingStopSucceededAction()
                {
                    DoesImportDeviceSetting = doesImportDeviceSetting
                });
            }, null);
        }

        /// <summary>
        /// One-off licence check run before the connect-time comparison. It stores its own source
        /// in _licenseStatusTaskCancelTokenSource, so a disconnect during the check cancels it; the
        /// licence loop later replaces that source. ExpiringSoon shows a warning and Invalid shows
        /// an error, while other statuses or a failed request show nothing. Dispatcher.Invoke
        /// blocks until its delegate returns and Prism's ShowDialog is modal. This task therefore
        /// ends only when the operator closes the message, which holds back the comparison and
        /// loops chained after it.
        /// </summary>
        private async Task LicenseCheckProcAsync(IStore<State> store, Dispatcher next)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start LicenseCheckProc");
            try
            {
                EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();

                if (edgeBoxProtocol != null)
                {
                    _licenseStatusTaskCancelTokenSource = new CancellationTokenSource();
                    McoLicenseResult licenseStatusRes = await edgeBoxProtocol.GetMcoLicense(_licenseStatusTaskCancelTokenSource.Token);
                    if (licenseStatusRes.IsSuccess)
                    {
                        if (licenseStatusRes.Value.LicenseStatusType == LicenseStatusType.ExpiringSoon)
                        {
                            if (!IsLicenseExpiringSoonNotificationConfirming)
                            {
                                // Guard set before Invoke, so a second check arriving while this
                                // dialog is open skips the dialog.
                                IsLicenseExpiringSoonNotificationConfirming = true;

                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    _dialogService.ShowDialog("MessageDialog",
                                    new DialogParameters { { "message", Resources.msg_licenseExpiringSoon }, { "message-type", MessageType.Warning }, { "button-type", MessageButtonType.Ok } },
                                    dr =>
                                    {
                                        IsLicenseExpiringSoonNotificationConfirming = false;
                                    });
                                });
                            }
                        }
                        else if (licenseStatusRes.Value.LicenseStatusType == LicenseStatusType.Invalid)
                        {
                            if (!IsLicenseInvalidNotificationConfirming)
                            {
                                IsLicenseInvalidNotificationConfirming = true;

                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    _dialogService.ShowDialog("MessageDialog",
                                    new DialogParameters { { "message", Resources.msg_licenseInvalid }, { "message-type", MessageType.Error }, { "button-type", MessageButtonType.Ok } },
                                    dr =>
                                    {
                                        IsLicenseInvalidNotificationConfirming = false;
                                    });
                                });
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                // Cancellation is swallowed silently; any other exception is logged, and the task
                // still completes normally, so the connect chain carries on.
                Logger.Error(e, "LicenseCheckProcAsync failed.");
            }
        }

        /// <summary>
        /// Compares the device's settings with the local store after a connect and asks the
        /// operator whether to push local settings. The check is skipped while IsSettingEditing is
        /// true. A null snapshot ends the check without a prompt; this happens with no protocol or
        /// a failed or cancelled fetch. A confirm dialog with ApplyGet buttons appears when any
        /// diff list is non-empty or any stage, calibration, no-track-area or McoSettings
        /// comparison differs, unless one is already open. OK dispatches
        /// EdgeBoxStatusConfirmedResultedActions with the local values.
        /// </summary>
        private async Task HasDifferenceCheckProcAsync(IStore<State> store, Dispatcher next)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start HasDifferenceCheckProc");
            try
            {
                if (!store.GetState().ApplicationState.IsSettingEditing)
                {
                    // FetchSettingInformationAsync completes tcs on every path, with null on a
                    // missing protocol or an error, so awaiting tcs.Task cannot hang; it is
                    // already complete when the first await returns.
                    TaskCompletionSource<SettingInformationFetchedAction> tcs = new TaskCompletionSource<SettingInformationFetchedAction>();

                    //[Note] 処理が完了するまで
                    _settingInformationTaskCancelTokenSource = new CancellationTokenSource();
                    await FetchSettingInformationAsync(_settingInformationTaskCancelTokenSource.Token, tcs);

                    SettingInformationFetchedAction edgeBoxStatus = await tcs.Task;
                    if (edgeBoxStatus == null)
                    {
                        return;
                    }

                    List<Camera> cameraModifyList;
                    List<int> cameraRemoveList;
                    List<VirtualCamera> virtualCameraModifyList;
                    List<int> virtualCameraRemoveList;
                    List<RoleSet> roleSetModifyList;
                    List<int> roleSetRemoveList;
                    List<Role> roleModifyList;
                    List<int> roleRemoveList;

                    List<Camera> overheadCameraModifyList;
                    List<int> overheadCameraRemoveList;
                    List<McoCamera> mcoCameraModifyList;
                    List<int> mcoCameraRemoveList;

                    bool isDifferenceStageCalibration;//ステージ設定の差分
                    bool isDifferenceCalibrationSetting;//撮影設定の差分
                    bool isDifferenceNoTrackArea;//非追跡領域の差分

                    Stage stage;
                    List<NoTrackArea> noTrackAreas;
                    Calibration calibration;

                    McoSettings mcoSettings;
                    bool isDifferenceMcoSettings;

                    // Local stage, no-track areas and calibration are read before the comparisons
                    // and are what gets sent, unchanged, if the operator applies.
                    stage = store.GetState().CalibrationSettingState.Stage;
                    noTrackAreas = store.GetState().CalibrationSettingState.NoTrackAreas;
                    calibration = store.GetState().CalibrationSettingState.Calibration;

                    (cameraModifyList, cameraRemoveList) = Utils.DiffItems(edgeBoxStatus.Cameras, store.GetState().DeviceState.Cameras);
                    (virtualCameraModifyList, virtualCameraRemoveList) = Utils.DiffItems(edgeBoxStatus.VirtualCameras, store.GetState().McoState.VirtualCameras);
                    (roleSetModifyList, roleSetRemoveList) = Utils.DiffItems(edgeBoxStatus.RoleSets, store.GetState().McoState.RoleSets);
                    (roleModifyList, roleRemoveList) = Utils.DiffItems(edgeBoxStatus.Roles, store.GetState().McoState.Roles);

                    (overheadCameraModifyList, overheadCameraRemoveList) = Utils.DiffItems(edgeBoxStatus.OverheadCameras, store.GetState().DeviceState.OverheadCameras);
                    (mcoCameraModifyList, mcoCameraRemoveList) = Utils.DiffItems(edgeBoxStatus.McoCameras, store.GetState().McoState.Cameras);

                    //インポート先と比べ、ステージ設定に差分があるかを判定
                    isDifferenceStageCalibration = store.GetState().CalibrationSettingState.DiffSetting(edgeBoxStatus.CalibrationSetting.Stage, store.GetState().CalibrationSettingState.Stage);
                    isDifferenceCalibrationSetting = store.GetState().CalibrationSettingState.DiffSetting(edgeBoxStatus.CalibrationSetting.Calibration, store.GetState().CalibrationSettingState.Calibration);
                    isDifferenceNoTrackArea = store.GetState().CalibrationSettingState.DiffSetting(edgeBoxStatus.CalibrationSetting.NoTrackAreas, store.GetState().CalibrationSettingState.NoTrackAreas);

                    // McoSettings is compared as a whole; DiffSetting takes the device value first
                    // and the local value second, in the same order as the calibration
                    // comparisons.
                    mcoSettings = store.GetState().McoState.Settings;
                    isDifferenceMcoSettings = mcoSettings.DiffSetting(edgeBoxStatus.McoSettings, mcoSettings);

                    // The modify and remove lists are grouped as IEnumerable<object> and
                    // IEnumerable<int> only so Any can test them together; one non-empty list is
                    // enough to prompt.
                    if ((new List<IEnumerable<object>> { cameraModifyList, virtualCameraModifyList, roleSetModifyList, roleModifyList, overheadCameraModifyList, mcoCameraModifyList }.Any(list => list.Any())
                        || new List<IEnumerable<int>> { cameraRemoveList, virtualCameraRemoveList, roleSetRemoveList, roleRemoveList, overheadCameraRemoveList, mcoCameraRemoveList }.Any(list => list.Any())
                        || isDifferenceStageCalibration || isDifferenceNoTrackArea
                        || isDifferenceCalibrationSetting || isDifferenceMcoSettings) && !IsDifferenceNotificationConfirming)
                    {
                        // Set before the dialog opens and cleared first thing in its callback, so
                        // while a prompt is waiting for the operator, further connect-time
                        // comparisons show nothing.
                        IsDifferenceNotificationConfirming = true;

                        // The callback runs on the UI thread when the dialog closes; only
                        // ButtonResult.OK dispatches, and any other result dispatches nothing.
                        App.Current.Dispatcher.Invoke(() =>
                        {
                            _dialogService.ShowDialog("MessageDialog",
                            new DialogParameters { { "message", Resources.msg_confirmChangeSettings }, { "message-type", MessageType.Confirm }, { "button-type", MessageButtonType.ApplyGet } },
                            dr =>
                            {
                                IsDifferenceNotificationConfirming = false;
                                if (dr.Result == ButtonResult.OK)
                                {
                                    next(new EdgeBoxStatusConfirmedResultedActions()
                                    {
                                        CameraModifyList = cameraModifyList,
                                        CameraRemoveList = cameraRemoveList,
                                        VirtualCameraModifyList = virtualCameraModifyList,
                                        VirtualCameraRemoveList = virtualCameraRemoveList,
                                        RoleSetModifyList = roleSetModifyList,
                                        RoleSetRemoveList = roleSetRemoveList,
                                        RoleModifyList = roleModifyList,
                                        RoleRemoveList = roleRemoveList,
                                        OverheadCameraModifyList = overheadCameraModifyList,
                                        OverheadCameraRemoveList = overheadCameraRemoveList,
                                        McoCameraModifyList = mcoCameraModifyList,
                                        McoCameraRemoveList = mcoCameraRemoveList,
                                        Stage = stage,
                                        NoTrackAreas = noTrackAreas,
                                        Calibration = calibration,
                                        McoSettings = mcoSettings
                                    });
                                }
                            });
                        });
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                // Only OperationCanceledException is caught here; any other exception faults the
                // returned task, which the connect chain's next ContinueWith runs past before
                // starting the loops.
                Console.WriteLine($"FetchMcoStatusAsync : [{e.GetType().Name}] {e.Message}");
            }
        }

        /// <summary>
        /// Single status probe limited to _edgeBoxAliveTimeout. With no protocol it returns the
        /// preset failure (IsSuccess false, status 500), which the import handler treats as an
        /// unreachable device.
        /// </summary>
        private async Task<McoStatusResult> VerifyEdgeBoxAliveAsync()
        {
            McoStatusResult result = new McoStatusResult(false, HttpStatusCode.InternalServerError, new ResponseMessage(), new McoStatus());

            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol != null)
            {
                CancellationTokenSource verifyTimeoutCTS = new CancellationTokenSource(TimeSpan.FromMilliseconds(_edgeBoxAliveTimeout));
                try
                {
                    result = await edgeBoxProtocol.GetMcoStatus(verifyTimeoutCTS.Token);
                }
                catch (OperationCanceledException)
                {
                    // A device that misses the budget keeps the failure result.
                }
            }

            return result;
        }

        /// <summary>
        /// Import-time comparison. Only categories selected by the ImportConfigReadyAction flags
        /// are compared; the others get null lists, false flags and null values.
        /// DoesImportDeviceSetting selects cameras, overhead cameras and MCO cameras.
        /// DoesImportRoleSetting selects virtual cameras, role sets, roles and McoSettings. Stage
        /// and no-track areas share DoesImportStageAndNoTrackAreaSetting, and calibration follows
        /// DoesImportCalibrationSetting. Differences raise EdgeBoxDiffDetectedOnImportAction
        /// without asking the operator. Otherwise, and on a null snapshot or any exception, it
        /// posts ImportConfigSucceededAction.
        /// </summary>
        private async Task HasDifferenceCheckAfterImportProcAsync(IStore<State> store, Dispatcher next, ImportConfigReadyAction icr)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start HasDifferenceCheckProc");
            try
            {
                TaskCompletionSource<SettingInformationFetchedAction> tcs = new TaskCompletionSource<SettingInformationFetchedAction>();
                _settingInformationTaskCancelTokenSource = new CancellationTokenSource();
                await FetchSettingInformationAsync(_settingInformationTaskCancelTokenSource.Token, tcs);

                // A null snapshot still finishes the import, but without any sync.
                SettingInformationFetchedAction edgeBoxStatus = await tcs.Task;
                if (edgeBoxStatus == null)
                {
                    _context.Post(_ =>
                    {
                        next(new ImportConfigSucceededAction());
                    }, null);

                    return;
                }

                List<Camera> cameraModifyList;
                List<int> cameraRemoveList;
                List<VirtualCamera> virtualCameraModifyList;
                List<int> virtualCameraRemoveList;
                List<RoleSet> roleSetModifyList;
                List<int> roleSetRemoveList;
                List<Role> roleModifyList;
                List<int> roleRemoveList;

                List<Camera> overheadCameraModifyList;
                List<int> overheadCameraRemoveList;
                List<McoCamera> mcoCameraModifyList;
                List<int> mcoCameraRemoveList;

                bool isDifferenceStageCalibration;//ステージ設定の差分
                bool isDifferenceCalibrationSetting;//撮影設定の差分
                bool isDifferenceNoTrackArea;//非追跡領域の差分

                Stage stage;
                List<NoTrackArea> noTrackAreas;
                Calibration calibration;

                bool isDifferenceTallyLockMode;
                bool isDifferenceDetectionInterval;//検出間隔（RetargetPolicy：Interval/Tally Lock Mode）の差分
                McoSettings mcoSettings;

                (cameraModifyList, cameraRemoveList) = icr.DoesImportDeviceSetting ? Utils.DiffItems(edgeBoxStatus.Cameras, store.GetState().DeviceState.Cameras) : (null, null);
                (virtualCameraModifyList, virtualCameraRemoveList) = icr.DoesImportRoleSetting ? Utils.DiffItems(edgeBoxStatus.VirtualCameras, store.GetState().McoState.VirtualCameras) : (null, null);
                (roleSetModifyList, roleSetRemoveList) = icr.DoesImportRoleSetting ? Utils.DiffItems(edgeBoxStatus.RoleSets, store.GetState().McoState.RoleSets) : (null, null);
                (roleModifyList, roleRemoveList) = icr.DoesImportRoleSetting ? Utils.DiffItems(edgeBoxStatus.Roles, store.GetState().McoState.Roles) : (null, null);

                (overheadCameraModifyList, overheadCameraRemoveList) = icr.DoesImportDeviceSetting ? Utils.DiffItems(edgeBoxStatus.OverheadCameras, store.GetState().DeviceState.OverheadCameras) : (null, null);
                (mcoCameraModifyList, mcoCameraRemoveList) = icr.DoesImportDeviceSetting ? Utils.DiffItems(edgeBoxStatus.McoCameras, store.GetState().McoState.Cameras) : (null, null);

                //インポート先と比べ、ステージ設定に差分があるかを判定
                isDifferenceStageCalibration = icr.DoesImportStageAndNoTrackAreaSetting ? store.GetState().CalibrationSettingState.DiffSetting(edgeBoxStatus.CalibrationSetting.Stage, store.GetState().CalibrationSettingState.Stage) : false;
                isDifferenceCalibrationSetting = icr.DoesImportCalibrationSetting ? store.GetState().CalibrationSettingState.DiffSetting(edgeBoxStatus.CalibrationSetting.Calibration, store.GetState().CalibrationSettingState.Calibration) : false;
                isDifferenceNoTrackArea = icr.DoesImportStageAndNoTrackAreaSetting ? store.GetState().CalibrationSettingState.DiffSetting(edgeBoxStatus.CalibrationSetting.NoTrackAreas, store.GetState().CalibrationSettingState.NoTrackAreas) : false;

                stage = icr.DoesImportStageAndNoTrackAreaSetting ? store.GetState().CalibrationSettingState.Stage : null;
                noTrackAreas = icr.DoesImportStageAndNoTrackAreaSetting ? store.GetState().CalibrationSettingState.NoTrackAreas : null;
                calibration = icr.DoesImportCalibrationSetting ? store.GetState().CalibrationSettingState.Calibration : null;

                // Tally-lock mode is compared directly with !=, while RetargetPolicy goes through
                // DiffSetting like the other settings.
                isDifferenceTallyLockMode = icr.DoesImportRoleSetting ? store.GetState().McoState.Settings.TallyLockMode != edgeBoxStatus.McoSettings.TallyLockMode : false;
                isDifferenceDetectionInterval =icr.DoesImportRoleSetting ? store.GetState().McoState.Settings.RetargetPolicy.DiffSetting(edgeBoxStatus.McoSettings.RetargetPolicy, store.GetState().McoState.Settings.RetargetPolicy) : false;

                // An empty McoSettings stands in when role settings are not imported; its
                // RetargetPolicy is read below only when isDifferenceDetectionInterval is true,
                // which itself requires DoesImportRoleSetting.
                mcoSettings = icr.DoesImportRoleSetting ? store.GetState().McoState.Settings : new McoSettings();

                McoSettings setting = edgeBoxStatus.McoSettings ?? new McoSettings() { TallyLockMode = SystemTallyLockModeDefaults.DefaultValue, RetargetPolicy = new RetargetPolicy() };

                // Unselected categories leave null lists, so each list is null-checked before Any,
                // unlike the connect-time comparison where every list is computed.
                if ((new List<IEnumerable<object>> { cameraModifyList, virtualCameraModifyList, roleSetModifyList, roleModifyList, overheadCameraModifyList, mcoCameraModifyList }.Any(list => list != null && list.Any())
                    || new List<IEnumerable<int>> { cameraRemoveList, virtualCameraRemoveList, roleSetRemoveList, roleRemoveList, overheadCameraRemoveList, mcoCameraRemoveList }.Any(list => list != null && list.Any())
                    || isDifferenceStageCalibration || isDifferenceNoTrackArea
                    || isDifferenceCalibrationSetting || isDifferenceTallyLockMode || isDifferenceDetectionInterval))
                {
                    // McoSettings is null when neither tally-lock mode nor retarget policy
                    // differs, which makes UpdateDifferenceFromImportAsync skip both sends.
                    // Otherwise TallyLockMode is taken from the device snapshot in setting.
                    // RetargetPolicy is the local one when the retarget policy differs, and the
                    // device's when only the tally-lock mode differs.
                    next(new EdgeBoxDiffDetectedOnImportAction()
                    {
                        CameraModifyList = cameraModifyList,
                        CameraRemoveList = cameraRemoveList,
                        VirtualCameraModifyList = virtualCameraModifyList,
                        VirtualCameraRemoveList = virtualCameraRemoveList,
                        RoleSetModifyList = roleSetModifyList,
                        RoleSetRemoveList = roleSetRemoveList,
                        RoleModifyList = roleModifyList,
                        RoleRemoveList = roleRemoveList,
                        OverheadCameraModifyList = overheadCameraModifyList,
                        OverheadCameraRemoveList = overheadCameraRemoveList,
                        McoCameraModifyList = mcoCameraModifyList,
                        McoCameraRemoveList = mcoCameraRemoveList,
                        Stage = stage,
                        NoTrackAreas = noTrackAreas,
                        Calibration = calibration,
                        McoSettings = !(isDifferenceTallyLockMode | isDifferenceDetectionInterval) ? null :
                        new McoSettings()
                        {
                            TallyLockMode = setting.TallyLockMode,
                            /*[Note]
                                動的検出間隔区間(Interval)を選択時選択UIの[OPTIMIZATION]が無効となるため、
                                反映先の設定の｢OPTIMIZATION｣は維持させる仕様とする
                            */
                            RetargetPolicy = isDifferenceDetectionInterval ? mcoSettings.RetargetPolicy : setting.RetargetPolicy
                        }
                    });
                }
                else
                {
                    _context.Post(_ =>
                    {
                        next(new ImportConfigSucceededAction());
                    }, null);
                }
            }
            catch (Exception e)
            {
                // Any failure in fetching or comparing still completes the import through
                // ImportConfigSucceededAction, with no sync.
                Console.WriteLine($"FetchMcoStatusAsync : [{e.GetType().Name}] {e.Message}");
                _context.Post(_ =>
                {
                    next(new ImportConfigSucceededAction());
                }, null);
            }
        }

        /// <summary>
        /// One-second status loop that also detects connection changes. Each pass reads status and,
        /// after a successful read, the active role set. Both results persist across passes: a
        /// missing protocol re-reports the previous values, and a failed status read keeps the
        /// previous active role set. preMcoStatus starts from the store. Off to any other status
        /// dispatches EdgeBoxConnectedAction, and a change to Off dispatches
        /// EdgeBoxDisconnectedAction. Other changes only update preMcoStatus.
        /// </summary>
        private async Task PollingMcoStatusAsync(IStore<State> store, Dispatcher next, CancellationToken token)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start get status polling.");
            try
            {
                Stopwatch sw = new Stopwatch();

                McoStatusResult statusRes = new McoStatusResult(false, HttpStatusCode.InternalServerError, new ResponseMessage(), new McoStatus());
                ActiveRoleSetResult arRes = new ActiveRoleSetResult(false, HttpStatusCode.InternalServerError, new ResponseMessage(), 0);
                MachineStatus preMcoStatus = store.GetState().McoState.Status;

                while (!token.IsCancellationRequested)
                {
                    // Set on every pass; the first pass sets it before the first await, which the
                    // start handlers rely on to avoid starting a second loop.
                    IsExecPollingMcoStatus = true;

                    sw.Restart();

                    EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
                    if (edgeBoxProtocol != null)
                    {
                        statusRes = await edgeBoxProtocol.GetMcoStatus(token);

                        // GetValueOrDefault treats a null mismatch flag as false. On a mismatch
                        // the warning is shown once while its guard is set, and whichever button
                        // closes it, the application shuts down afterwards.
                        if (statusRes.IsApiVersionMismatch.GetValueOrDefault())
                        {
                            if (!IsApiVersionMismatchNotificationConfirming)
                            {
                                IsApiVersionMismatchNotificationConfirming = true;

                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    _dialogService.ShowDialog("MessageDialog",
                                    new DialogParameters { { "message", Resources.msg_versionMismatchReconnect }, { "message-type", MessageType.Warning }, { "button-type", MessageButtonType.Ok } },
                                    dr =>
                                    {
                                        IsApiVersionMismatchNotificationConfirming = false;
                                        App.Current.Shutdown();
                                    });
                                });
                            }
                        }

                        if (statusRes.IsSuccess)
                        {
                            // The active role set is read only after a successful status read;
                            // otherwise arRes keeps its previous value.
                            arRes = await edgeBoxProtocol.GetActiveRoleSet(token);
                        }
                    }

                    if (preMcoStatus != statusRes.Value.Status)
                    {
                        // Example: with preMcoStatus Off, a read of Booting dispatches
                        // EdgeBoxConnectedAction, and a later change from Booting to Off
                        // dispatches EdgeBoxDisconnectedAction. store.Dispatch is used instead of
                        // next, so the new action passes through the whole middleware chain,
                        // including FetchMco's own handlers.
                        if (statusRes.Value.Status != MachineStatus.Off && preMcoStatus == MachineStatus.Off)
                        {
                            store.Dispatch(new EdgeBoxConnectedAction());
                        }
                        else if (statusRes.Value.Status == MachineStatus.Off && preMcoStatus != MachineStatus.Off)
                        {
                            store.Dispatch(new EdgeBoxDisconnectedAction());
                        }

                        preMcoStatus = statusRes.Value.Status;
                    }

                    // Status and active role set are posted together each pass, even when the pass
                    // saw no change.
                    _context.Post(_ =>
                    {
                        next(new McoStatusFetchedAction()
                        {
                            Status = statusRes.Value.Status,
                            ActiveRoleSet = arRes.Value
                        });
                    }, null);

                    // A missing Performance block is reported as 0 fps and an empty
                    // PerformanceScore.
                    _context.Post(_ =>
                    {
                        next(new PerformanceFetchedAction()
                        {
                            Fps = statusRes.Value.Performance?.Fps ?? 0d,
                            PerformanceScore = statusRes.Value.Performance?.Score ?? new PerformanceScore()
                        });
                    }, null);

                    // 1秒に抑えるためのWaitを設ける
                    long waitMilliseconds = 1000 - sw.ElapsedMilliseconds;
                    // Example: a pass taking 250 ms waits 750 ms, while a pass of 1000 ms or more
                    // starts the next one at once. The empty catch swallows the delay's
                    // cancellation, and the while condition then ends the loop.
                    if (waitMilliseconds > 0 && !token.IsCancellationRequested)
                    {
                        try
                        {
                            await Task.Delay((int)waitMilliseconds, token);
                        }
                        catch { }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine($"FetchMcoStatusAsync : [{e.GetType().Name}] {e.Message}");
            }
            finally
            {
                // The flag is cleared and the source disposed and set to null, so later ?.Cancel()
                // calls on this field do nothing and a new start can create a fresh source.
                IsExecPollingMcoStatus = false;
                _statusTaskCancelTokenSource.Dispose();
                _statusTaskCancelTokenSource = null;
            }
        }

        /// <summary>
        /// Hourly licence refresh started after a connect. The loop ends at once if the factory has
        /// no protocol, and a failed request posts nothing for that hour.
        /// </summary>
        private async Task PollingLicenseStatusAsync(IStore<State> store, Dispatcher next, CancellationToken token)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start get license status polling.");
            try
            {
                Stopwatch sw = new Stopwatch();

                while (!token.IsCancellationRequested)
                {
                    IsExecPollingLicenseStatus = true;

                    sw.Restart();

                    EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
                    if (edgeBoxProtocol == null)
                    {
                        break;
                    }

                    McoLicenseResult statusRes = await edgeBoxProtocol.GetMcoLicense(token);
                    if (statusRes.IsSuccess)
                    {
                        _context.Post(_ =>
                        {
                            next(new McoLicenseFetchedAction()
                            {
                                LicenseStatus = statusRes.Value
                            });
                        }, null);
                    }

                    // 1時間(3600秒)に抑えるためのWaitを設ける
                    int waitMilliseconds = 3600 * 1000 - (int)sw.ElapsedMilliseconds;
                    // Example: a request taking 200 ms leaves 3,600,000 - 200 = 3,599,800 ms to
                    // wait; the delay uses the token that the disconnect handler cancels.
                    if (waitMilliseconds > 0 && !token.IsCancellationRequested)
                    {
                        try
                        {
                            await Task.Delay(waitMilliseconds, token);
                        }
                        catch { }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine($"{nameof(FetchSettingInformationAsync)} : [{e.GetType().Name}] {e.Message}");
            }
            finally
            {
                IsExecPollingLicenseStatus = false;
                _licenseStatusTaskCancelTokenSource?.Dispose();
                _licenseStatusTaskCancelTokenSource = null;
            }
        }

        /// <summary>
        /// Builds the snapshot the comparisons need from ten sequential GET calls. Each call is
        /// skipped once the token is cancelled, leaving its default-constructed result. The
        /// snapshot is built only when the token is still live and every result named in isOk
        /// reports success; otherwise null is returned. Null McoSettings, Stage, NoTrackAreas and
        /// Calibration values become empty objects, while the camera, virtual-camera, role-set,
        /// role and MCO-camera lists keep whatever the device returned.
        /// </summary>
        private async Task<SettingInformationFetchedAction> FetchSettingInformationAsync(EdgeBoxProtocol p, CancellationToken token)
        {
            CamerasResult camerasRes = new CamerasResult();
            VirtualCamerasResult virtualCamerasRes = new VirtualCamerasResult();
            RoleSetsResult roleSetsRes = new RoleSetsResult();
            RolesResult rolesRes = new RolesResult();
            McoSettingsResult mcoSettingsRes = new McoSettingsResult();
            McoCamerasResult mcoCamerasRes = new McoCamerasResult();
            OverheadCamerasResult overheadCamerasRes = new OverheadCamerasResult();
            StageResult stageRes = new StageResult();
            NoTrackAreasResult noTrackAreasRes = new NoTrackAreasResult();
            CalibrationInfoResult calibrationRes = new CalibrationInfoResult();

            //各GetAPIを直列で取得する
            if (!token.IsCancellationRequested)
            {
                camerasRes = await p.GetCameras(token);
            }
            if (!token.IsCancellationRequested)
            {
                virtualCamerasRes = await p.GetVirtualCameras(token);
            }
            if (!token.IsCancellationRequested)
            {
                roleSetsRes = await p.GetRoleSets(token);
            }
            if (!token.IsCancellationRequested)
            {
                rolesRes = await p.GetRoles(token);
            }
            if (!token.IsCancellationRequested)
            {
                mcoSettingsRes = await p.GetMcoSettings(token);
            }
            if (!token.IsCancellationRequested)
            {
                mcoCamerasRes = await p.GetMcoCameras(token);
            }
            if (!token.IsCancellationRequested)
            {
                overheadCamerasRes = await p.GetOverheadCameras(token);
            }
            if (!token.IsCancellationRequested)
            {
                stageRes = await p.GetStage(token);
            }
            if (!token.IsCancellationRequested)
            {
                noTrackAreasRes = await p.GetNoTrackAreas(token);
            }
            if (!token.IsCancellationRequested)
            {
                calibrationRes = await p.GetCalibration(token);
            }

            bool isOk =
                   camerasRes.IsSuccess
                && virtualCamerasRes.IsSuccess
                && roleSetsRes.IsSuccess
                && rolesRes.IsSuccess
                && mcoSettingsRes.IsSuccess
                && overheadCamerasRes.IsSuccess
                && stageRes.IsSuccess
                && noTrackAreasRes.IsSuccess
                && calibrationRes.IsSuccess;

            SettingInformationFetchedAction settingInformation = null;
            // Example: if GetRoles fails, isOk is false and null is returned, so a partly fetched
            // snapshot never reaches a comparison or the store.
            if (!token.IsCancellationRequested && isOk)
            {
                settingInformation = new SettingInformationFetchedAction()
                {
                    Cameras = camerasRes.Value,
                    VirtualCameras = virtualCamerasRes.Value,
                    RoleSets = roleSetsRes.Value,
                    Roles = rolesRes.Value,
                    McoSettings = mcoSettingsRes.Value ?? new McoSettings(),
                    McoCameras = mcoCamerasRes.Value,
                    OverheadCameras = overheadCamerasRes.Value,
                    CalibrationSetting = new CalibrationSettingState()
                    {
                        Stage = stageRes.Value ?? new Stage(),
                        NoTrackAreas = noTrackAreasRes.Value ?? new List<NoTrackArea>(),
                        Calibration = calibrationRes.Value ?? new Calibration()
                    }
                };
            }
            return settingInformation;
        }

        /// <summary>
        /// Adapter that completes tcs on every path. It sets null when the factory has no protocol
        /// and null when the fetch throws, after printing the exception to the console. Otherwise
        /// it sets the fetched snapshot, which may itself be null.
        /// </summary>
        private async Task FetchSettingInformationAsync(CancellationToken token, TaskCompletionSource<SettingInformationFetchedAction> tcs)
        {
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            Logger.Info(edgeBoxProtocol?.Host + ", Fetch mco settings.");
            if (edgeBoxProtocol == null)
            {
                tcs.SetResult(null);
                return;
            }
            try
            {
                SettingInformationFetchedAction settingInformation = await FetchSettingInformationAsync(edgeBoxProtocol, token);

                tcs.SetResult(settingInformation);
            }
            catch (Exception e)
            {
                Console.WriteLine($"FetchSettingInformation : [{e.GetType().Name}] {e.Message}");
                tcs.SetResult(null);
            }
        }

        /// <summary>
        /// One-second settings loop started after a connect. It first reads status and fetches the
        /// snapshot only when that read succeeds and the device is neither Off nor Booting. Each
        /// snapshot is posted as SettingInformationFetchedAction and then used to reconcile the MCO
        /// camera list with the device camera list. Fetch errors are printed and the loop goes on.
        /// </summary>
        private async Task PollingSettingInformationAsync(Dispatcher next, CancellationToken token)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start get setting information polling.");
            try
            {
                Stopwatch sw = new Stopwatch();
                while (!token.IsCancellationRequested)
                {
                    IsExecPollingSettingInformation = true;

                    sw.Restart();

                    EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
                    if (edgeBoxProtocol == null)
                    {
                        break;
                    }

                    //システムステータスが停止中の場合取得しない
                    McoStatusResult mcoStatus = await edgeBoxProtocol.GetMcoStatus(token);
                    bool isNotAliveOrBooting = mcoStatus.Value.Status == MachineStatus.Off || mcoStatus.Value.Status == MachineStatus.Booting;
                    if (mcoStatus.IsSuccess && !isNotAliveOrBooting)
                    {
                        try
                        {
                            SettingInformationFetchedAction info = await FetchSettingInformationAsync(edgeBoxProtocol, token);
                            if (info != null && !token.IsCancellationRequested)
                            {
                                _context.Post(_ =>
                                {
                                    next(info);
                                }, null);

                                // Runs on the poller's thread right after the post and sends its
                                // corrections straight to the device rather than through the
                                // store.
                                UpdateDifferenceMcoCamera(next, info.McoCameras, info.Cameras);

                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine($"FetchSettingInformation : [{e.GetType().Name}] {e.Message}");
                        }
                    }

                    // 1秒に抑えるためのWaitを設ける
                    int waitMilliseconds = 1000 - (int)sw.ElapsedMilliseconds;
                    if (waitMilliseconds > 0 && !token.IsCancellationRequested)
                    {
                        try
                        {
                            await Task.Delay(waitMilliseconds, token);
                        }
                        catch { }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine($"{nameof(FetchSettingInformationAsync)} : [{e.GetType().Name}] {e.Message}");
            }
            finally
            {
                IsExecPollingSettingInformation = false;
                _settingInformationTaskCancelTokenSource?.Dispose();
                _settingInformationTaskCancelTokenSource = null;
            }
        }

        /// <summary>
        /// Keeps the MCO camera list aligned with the device camera list by id. Cameras without an
        /// MCO entry are added with AutoControl On, and MCO entries without a camera are removed.
        /// Example: cameras 1, 2, 3 and MCO cameras 2, 4 give an add list of 1 and 3 and a remove
        /// list of 4. If either input is null, the ?. comparison yields null, which is not equal to
        /// false, so nothing is sent.
        /// </summary>
        private void UpdateDifferenceMcoCamera(Dispatcher next, List<McoCamera> mcoCameras, List<Camera> cameras)
        {
            List<int> cameraList = cameras
                ?.Where(c => mcoCameras?.Exists(mc => mc.Id == c.Id) == false)
                ?.Select(c => c.Id)
                .ToList();

            List<int> mcoCameraList = mcoCameras
                ?.Where(mc => cameras?.Exists(c => c.Id == mc.Id) == false)
                ?.Select(mc => mc.Id)
                .ToList();

            // A request is started only when there is at least one id to add or remove.
            if (cameraList?.Count > 0 || mcoCameraList?.Count > 0)
            {
                _ = UpdateMcoCamerasAsync(next, cameraList?.Select(c => new McoCamera() { Id = c, AutoControl = OnOff.On }).ToList(), mcoCameraList);
            }
        }

        /// <summary>
        /// Sets the active role set, then sends start, awaiting each in turn. Start is sent even if
        /// the role-set request failed, and both results go out in one
        /// SetControlCommandExecutedAction. As an async void method it cannot be awaited by the
        /// action handlers.
        /// </summary>
        private async void SendStart(Dispatcher next, ActiveRoleSet activeRoleSet)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start send start.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();

            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult prArSRes = await edgeBoxProtocol.SendActiveRoleSet(activeRoleSet);
            ControlResult pr = await edgeBoxProtocol.SendStart();

            _context.Post(_ =>
            {
                next(new SetControlCommandExecutedAction()
                {
                    PostResult = prArSRes,
                    ControlResult = pr,
                    ControlCommandType = ControlCommandType.Start
                });
            }, null);
        }

        /// <summary>
        /// Stop counterpart of SendStart, with a single request; the result is posted as
        /// ControlCommandExecutedAction.
        /// </summary>
        private async void SendStop(Dispatcher next)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start send stop.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();

            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = await edgeBoxProtocol.SendStop();

            _context.Post(_ =>
            {
                next(new ControlCommandExecutedAction()
                {
                    Result = pr,
                    ControlCommandType = ControlCommandType.Stop
                });
            }, null);
        }

        /// <summary>
        /// Shared pattern for the list-based updates. A non-empty modify list goes out in one
        /// request, and removals follow only if that request succeeded. Removals are handed to
        /// MiddlewareUtils.DeleteUntilFailureAsync with the protocol's delete method. Example: a
        /// failing modify of [5] with remove [7, 8] gives no deletes, a log line naming 7,8, and a
        /// posted result with the failed PostResult and an empty DeleteResults. With no protocol
        /// nothing is posted.
        /// </summary>
        private async Task UpdateMcoCamerasAsync(Dispatcher next, List<McoCamera> modify, List<int> remove)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update mco-cameras.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            // Default success result (code "200", message "Success.") reported when there is
            // nothing to modify, so an update that only removes still reaches the deletes.
            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (modify?.Count > 0)
            {
                pr = await edgeBoxProtocol.SendMcoCameras(modify);
            }

            List<ControlResult> dr = new List<ControlResult>();
            // A null remove list skips deletes and reports an empty DeleteResults; an empty list
            // still goes to DeleteUntilFailureAsync.
            if (remove != null)
            {
                if (pr.IsSuccess)
                {
                    dr = await MiddlewareUtils.DeleteUntilFailureAsync(remove, edgeBoxProtocol.DeleteMcoCameras);
                }
                else
                {
                    Logger.Info("DeleteMcoCameras: Interrupted (Skipped all due to SendMcoCameras failure) IDs: [" + string.Join(",", remove) + "]");
                }
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr,
                    DeleteResults = dr,
                    SetCommandType = SetCommandType.McoCameras
                });
            }, null);
        }

        /// <summary>
        /// Single-camera variant: one request for the given id and no deletes; a null camera sends
        /// nothing and reports the default success.
        /// </summary>
        private async void UpdateMcoCameraAsync(Dispatcher next, int id, McoCamera camera)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update mco-camera.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (camera != null)
            {
                pr = await edgeBoxProtocol.SendMcoCameras(id, camera);
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr,
                    DeleteResults = new List<ControlResult>(),
                    SetCommandType = SetCommandType.McoCameras
                });
            }, null);
        }

        /// <summary>
        /// Overhead cameras follow the same modify-then-delete rule; the result is tagged
        /// SetCommandType.OverheadCameras.
        /// </summary>
        private async Task UpdateOverheadCamerasAsync(Dispatcher next, List<Camera> modify, List<int> remove)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update overhead-cameras.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (modify?.Count > 0)
            {
                pr = await edgeBoxProtocol.SendOverheadCameras(modify);
            }

            List<ControlResult> dr = new List<ControlResult>();
            if (remove != null)
            {
                if (pr.IsSuccess)
                {
                    dr = await MiddlewareUtils.DeleteUntilFailureAsync(remove, edgeBoxProtocol.DeleteOverheadCameras);
                }
                else
                {
                    Logger.Info("DeleteOverheadCameras: Interrupted (Skipped all due to SendOverheadCameras failure) IDs: [" + string.Join(",", remove) + "]");
                }
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr,
                    DeleteResults = dr,
                    SetCommandType = SetCommandType.OverheadCameras
                });
            }, null);
        }
        /// <summary>
        /// Role sets follow the same modify-then-delete rule; the result is tagged
        /// SetCommandType.RoleSets.
        /// </summary>
        private async Task UpdateRoleSetsAsync(Dispatcher next, List<RoleSet> modify, List<int> remove)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update role sets.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (modify?.Count > 0)
            {
                pr = await edgeBoxProtocol.SendRoleSets(modify);
            }

            List<ControlResult> dr = new List<ControlResult>();
            if (remove != null)
            {
                if (pr.IsSuccess)
                {
                    dr = await MiddlewareUtils.DeleteUntilFailureAsync(remove, edgeBoxProtocol.DeleteRoleSets);
                }
                else
                {
                    Logger.Info("DeleteRoleSets: Interrupted (Skipped all due to SendRoleSets failure) IDs: [" + string.Join(",", remove) + "]");
                }
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr,
                    DeleteResults = dr,
                    SetCommandType = SetCommandType.RoleSets
                });
            }, null);
        }

        /// <summary>
        /// Virtual cameras follow the same modify-then-delete rule; the result is tagged
        /// SetCommandType.VirtualCameras.
        /// </summary>
        private async Task UpdateVirtualCamerasAsync(Dispatcher next, List<VirtualCamera> modify, List<int> remove)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update virtual cameras.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (modify?.Count > 0)
            {
                pr = await edgeBoxProtocol.SendVirtualCameras(modify);
            }

            List<ControlResult> dr = new List<ControlResult>();
            if (remove != null)
            {
                if (pr.IsSuccess)
                {
                    dr = await MiddlewareUtils.DeleteUntilFailureAsync(remove, edgeBoxProtocol.DeleteVirtualCameras);
                }
                else
                {
                    Logger.Info("DeleteVirtualCameras: Interrupted (Skipped all due to SendVirtualCameras failure) IDs: [" + string.Join(",", remove) + "]");
                }
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr,
                    DeleteResults = dr,
                    SetCommandType = SetCommandType.VirtualCameras
                });
            }, null);
        }

        /// <summary>
        /// Roles follow the same modify-then-delete rule; the result is tagged
        /// SetCommandType.Roles.
        /// </summary>
        private async Task UpdateRolesAsync(Dispatcher next, List<Role> modify, List<int> remove)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update roles.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (modify?.Count > 0)
            {
                pr = await edgeBoxProtocol.SendRoles(modify);
            }

            List<ControlResult> dr = new List<ControlResult>();
            if (remove != null)
            {
                if (pr.IsSuccess)
                {
                    dr = await MiddlewareUtils.DeleteUntilFailureAsync(remove, edgeBoxProtocol.DeleteRoles);
                }
                else
                {
                    Logger.Info("DeleteRoles: Interrupted (Skipped all due to SendRoles failure) IDs: [" + string.Join(",", remove) + "]");
                }
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr,
                    DeleteResults = dr,
                    SetCommandType = SetCommandType.Roles
                });
            }, null);
        }

        /// <summary>
        /// Sends the on/off tally lock in one request; the posted action carries only PostResult,
        /// with no DeleteResults or SetCommandType.
        /// </summary>
        private async void UpdateMcoSettingsTallyLockAsync(Dispatcher next, OnOff modify)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update TallyLock.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = await edgeBoxProtocol.SendMcoSettingsTallyLock(modify);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// Sends the tally-lock mode in one request; like the other single-value updates, the
        /// posted action carries only PostResult.
        /// </summary>
        private async Task UpdateMcoSettingsTallyLockModeAsync(Dispatcher next, TallyLockMode modify)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update TallyLockMode.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = await edgeBoxProtocol.SendMcoSettingsTallyLockMode(modify);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// The retarget policy is sent whole in one request.
        /// </summary>
        private async Task UpdateMcoSettingsRetargetPolicyAsync(Dispatcher next, RetargetPolicy modify)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update RetargetPolicy.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = await edgeBoxProtocol.SendMcoSettingsRetargetPolicy(modify);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// Stage settings are sent whole; unlike the list updates there is no default-success path,
        /// so every call with a protocol reaches the device.
        /// </summary>
        private async Task UpdateStageSettingsAsync(Dispatcher next, Stage value)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update Stage Settings.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = await edgeBoxProtocol.SendStage(value);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// Calibration is sent whole, with the same single-request shape as the stage update.
        /// </summary>
        private async Task UpdateCalibrationAsync(Dispatcher next, Calibration value)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update Calibration Settings.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = await edgeBoxProtocol.SendCalibration(value);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// A null or empty list sends nothing and reports the default success result.
        /// </summary>
        private async Task UpdateNoTrackAreasAsync(Dispatcher next, List<NoTrackArea> modify)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update NoTrackAreas.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage() { Code = $"{(int)HttpStatusCode.OK}", Message = "Success." });
            if (modify?.Count > 0)
            {
                pr = await edgeBoxProtocol.SendNoTrackAreas(modify);
            }

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// Asks the device to run calibration with the given distance, floor marker id and flip
        /// mode; the initial empty ControlResult is replaced by the reply before posting.
        /// </summary>
        private async void ExecuteCalibrationAsync(Dispatcher next, int distance, int floorMarkerId, FlipMode flipMode)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start Execute Calibration.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr = new ControlResult();
            pr = await edgeBoxProtocol.SendExecuteCalibration(distance, floorMarkerId, flipMode);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// isOverheadamera picks between the camera and the overhead-camera marker endpoints, which
        /// take the same camera and marker ids.
        /// </summary>
        private async void SetLandmarkPointAsync(Dispatcher next, int cameraId, int markerId, bool isOverheadamera)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start update Landmark Points.");
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            ControlResult pr;
            if (!isOverheadamera)
            {
                pr = await edgeBoxProtocol.SendCameraMarkerPoint(cameraId, markerId);
            }
            else
            {
                pr = await edgeBoxProtocol.SendOverheadCameraMarkerPoint(cameraId, markerId);
            }
            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }

        /// <summary>
        /// value is dynamic, so SendRoleParam is bound at run time, and its awaited result is
        /// converted to ControlResult when assigned. The protocol is checked before logging, so
        /// Host is read from an existing object here.
        /// </summary>
        private async void UpdateRoleParamAsync(Dispatcher next, int roleId, dynamic value)
        {
            EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (edgeBoxProtocol == null)
            {
                return;
            }

            Logger.Info("Host:" + edgeBoxProtocol.Host + ", Start update Role params.");
            ControlResult pr = await edgeBoxProtocol.SendRoleParam(roleId, value);

            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = pr
                });
            }, null);
        }


        /// <summary>
        /// Analysis loop at about three passes a second. It fetches only while the stored status is
        /// neither Off nor Booting and the monitoring-setting tab is selected. The six requests run
        /// concurrently. They are posted together as one AnalysisFetchedAction only if every one
        /// succeeds and the token is still live. Null values become empty lists, or a zero-sized
        /// stage with zero offsets.
        /// </summary>
        private async Task PollingAnalysisInformationAsync(IStore<State> store, Dispatcher next, CancellationToken token)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start get analysis information polling.");
            try
            {
                Stopwatch sw = new Stopwatch();
                while (!token.IsCancellationRequested)
                {
                    IsExecPollingAnalysisInformation = true;

                    sw.Restart();

                    EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
                    if (edgeBoxProtocol == null)
                    {
                        break;
                    }

                    // The state is read once per pass, so the status and tab conditions are judged
                    // on the same snapshot.
                    State state = store.GetState();
                    //状態がstopモードの場合、および追跡設定状態を参照しないメニューが表示されている場合は、状態解析の情報を取得しない
                    if (!(state.McoState.Status is MachineStatus.Off or MachineStatus.Booting) &&
                        state.ApplicationState.MenuTabSelected == MenuTab.MonitoringSetting)
                    {
                        try
                        {
                            // The six requests are started before any await, so they run
                            // concurrently and the pass takes about as long as the slowest one.
                            var stageTask = edgeBoxProtocol.GetStage(token);
                            var noTrackAreasTask = edgeBoxProtocol.GetNoTrackAreas(token);
                            var fieldOfViewTask = edgeBoxProtocol.GetFieldOfView(token);
                            var targetObjectsTask = edgeBoxProtocol.GetTargetObjects(token);
                            var detectionObjectsTask = edgeBoxProtocol.GetDetectionObjects(token);
                            var visualizationDetectionResult = edgeBoxProtocol.GetVisualizationDetection(token);

                            // Wait for all tasks to complete
                            await Task.WhenAll(stageTask, noTrackAreasTask, fieldOfViewTask, targetObjectsTask, detectionObjectsTask, visualizationDetectionResult);

                            // Get the results
                            var stageRes = stageTask.Result;
                            var noTrackAreasRes = noTrackAreasTask.Result;
                            var fieldOfViewRes = fieldOfViewTask.Result;
                            var targetObjectsRes = targetObjectsTask.Result;
                            var detectionObjectsRes = detectionObjectsTask.Result;
                            var visualizationDetectionRes = visualizationDetectionResult.Result;

                            var results = new List<IEdgeBoxAccessResult>
                            {
                                stageRes,
                                noTrackAreasRes,
                                fieldOfViewRes,
                                targetObjectsRes,
                                detectionObjectsRes,
                                visualizationDetectionRes
                            };

                            // One failed request drops the whole pass; nothing partial is posted.
                            if (results.FindAll(x => !x.IsSuccess).Count() == 0 && !token.IsCancellationRequested)
                            {
                                _context.Post(_ =>
                                {
                                    next(new AnalysisFetchedAction()
                                    {
                                        Stage = stageRes.Value ?? new Stage()
                                        {
                                            Width = 0,
                                            Height = 0,
                                            HorizontalOffset = 0,
                                            VerticalOffset = 0
                                        },
                                        NoTrackAreas = noTrackAreasRes.Value ?? new List<NoTrackArea>(),
                                        FieldOfViews = fieldOfViewRes.Value ?? new List<FieldOfView>(),
                                        TargetObjects = targetObjectsRes.Value ?? new List<TargetObject>(),
                                        DetectionObjects = detectionObjectsRes.Value ?? new List<DetectionObject>(),
                                        VisualizationDetections = visualizationDetectionRes.Value ?? new List<VisualizationDetection>()
                                    });
                                }, null);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine($"FetchAnalysisInformationAsync : [{e.GetType().Name}] {e.Message}");
                        }
                    }

                    // 3fpsに抑えるためのWaitを設ける
                    int waitMilliseconds = (1000 / 3) - (int)sw.ElapsedMilliseconds;
                    // 1000 / 3 is integer division, giving 333 ms per pass; a pass of 120 ms waits
                    // 213 ms, and one of 333 ms or more goes straight on.
                    if (waitMilliseconds > 0 && !token.IsCancellationRequested)
                    {
                        try
                        {
                            await Task.Delay(waitMilliseconds, token);
                        }
                        catch { }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine($"FetchAnalysisInformationAsync : [{e.GetType().Name}] {e.Message}");
            }
            finally
            {
                IsExecPollingAnalysisInformation = false;
                _analysisInformationTaskCancelTokenSource?.Dispose();
                _analysisInformationTaskCancelTokenSource = null;
            }
        }

        /// <summary>
        /// Pose loop with the same 333 ms pacing, fetching only while the pose-device information
        /// dialog is open. On success the first pose is posted, or an empty Pose when the returned
        /// list is null or empty.
        /// </summary>
        private async Task PollingPoseDeviceInformationAsync(IStore<State> store, Dispatcher next, CancellationToken token)
        {
            Logger.Info(_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host + ", Start get pose device information polling.");
            try
            {
                Stopwatch sw = new Stopwatch();
                while (!token.IsCancellationRequested)
                {
                    IsExecPollingPoseDeviceInformation = true;

                    sw.Restart();

                    EdgeBoxProtocol edgeBoxProtocol = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
                    if (edgeBoxProtocol == null)
                    {
                        break;
                    }

                    if(store.GetState().ApplicationState.IsPoseDeviceInfoDialogOpened)
                    {
                        try
                        {
                            var poseTask = edgeBoxProtocol.GetPoses(token);

                            // Wait for all tasks to complete
                            await Task.WhenAll(poseTask);

                            // Get the results
                            var poseRes = poseTask.Result;

                            var results = new List<IEdgeBoxAccessResult>
                            {
                                poseRes
                            };

                            if (results.FindAll(x => !x.IsSuccess).Count() == 0 && !token.IsCancellationRequested)
                            {
                                _context.Post(_ =>
                                {
                                    next(new PoseDeviceFetchedAction()
                                    {
                                        Pose = poseRes.Value?.FirstOrDefault() ?? new Pose()
                                    });
                                }, null);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine($"FetchAnalysisInformationAsync : [{e.GetType().Name}] {e.Message}");
                        }
                    }

                    // 3fpsに抑えるためのWaitを設ける
                    int waitMilliseconds = (1000 / 3) - (int)sw.ElapsedMilliseconds;
                    if (waitMilliseconds > 0 && !token.IsCancellationRequested)
                    {
                        try
                        {
                            await Task.Delay(waitMilliseconds, token);
                        }
                        catch { }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                Console.WriteLine($"FetchPoseDeviceInformationAsync : [{e.GetType().Name}] {e.Message}");
            }
            finally
            {
                IsExecPollingPoseDeviceInformation = false;
                _poseDeviceInformationTaskCancelTokenSource?.Dispose();
                _poseDeviceInformationTaskCancelTokenSource = null;
            }
        }

        /// <summary>
        /// Cancels each loop whose running flag is set and does not wait; the ?. guards cover
        /// sources that loops have already disposed and cleared.
        /// </summary>
        private void StopAllPolling()
        {
            if (IsExecPollingMcoStatus)
            {
                _statusTaskCancelTokenSource?.Cancel();
            }

            if (IsExecPollingSettingInformation)
            {
                _settingInformationTaskCancelTokenSource?.Cancel();
            }

            if (IsExecPollingAnalysisInformation)
            {
                _analysisInformationTaskCancelTokenSource?.Cancel();
            }

            if (IsExecPollingPoseDeviceInformation)
            {
                _poseDeviceInformationTaskCancelTokenSource?.Cancel();
            }

            if (IsExecPollingLicenseStatus)
            {
                _licenseStatusTaskCancelTokenSource?.Cancel();
            }
        }

        /// <summary>
        /// Cancels every loop, then waits for the status and settings tasks and, once started, the
        /// analysis task; null entries for loops never started are filtered out before
        /// Task.WhenAll.
        /// </summary>
        private async Task StopAllPollingWaitUntilAllStopAsync()
        {
            StopAllPolling();

            List<Task> tasks = new List<Task>() { _statusTask, _settingInformationTask };
            if (_analysisInformationTask != null)
            {
                tasks.Add(_analysisInformationTask);
            }

            await Task.WhenAll(tasks.Where(t => t != null));
        }
    }
}
