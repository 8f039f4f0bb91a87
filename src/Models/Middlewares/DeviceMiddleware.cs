/*
 * Sends camera changes and removals to the edge controller from inside the Redux pipeline. Three
 * actions start an update: a status confirmation result and an import diff are consumed here and
 * not forwarded, while an explicit update request is also passed on. Each update sends modified
 * cameras first and deletes only if that send succeeded. It then posts SetCommandExecutedAction
 * with both results to the context captured at construction. An import also posts
 * ImportConfigSucceededAction once its update has finished.
 */
using Redux;
using RoleSettingApp.Actions;
using RoleSettingApp.Common;
using RoleSettingApp.Models.States;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace RoleSettingApp.Models.Middlewares
{
    public class DeviceMiddleware
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Captured in the constructor, so the middleware must be built on the thread that should
        /// receive the posted result actions.
        /// </summary>
        private readonly SynchronizationContext _context;
        private IEdgeBoxProtocolFactory _edgeBoxProtocolFactory;
        public DeviceMiddleware(IEdgeBoxProtocolFactory edgeBoxProtocolFactory)
        {
            _context = SynchronizationContext.Current;
            _edgeBoxProtocolFactory = edgeBoxProtocolFactory;
        }
        public Func<Dispatcher, Dispatcher> SendDevice(IStore<State> store)
        {
            return next => new Dispatcher(action =>
            {
                switch (action)
                {
                    case EdgeBoxStatusConfirmedResultedActions ebscr:
                        return EdgeBoxStatusConfirmedResultedActionProc(next, action, ebscr);
                    case UpdateDeviceCameraRequestedAction uc:
                        return UpdateDeviceCameraRequestedActionProc(next, action, uc);
                    case EdgeBoxDiffDetectedOnImportAction ebddoi:
                        return EdgeBoxDiffDetectedOnImportActionProc(next, action, ebddoi);
                    default:
                        return next(action);
                }
            });
        }

        private IAction EdgeBoxStatusConfirmedResultedActionProc(Dispatcher next, IAction action, EdgeBoxStatusConfirmedResultedActions ebscr)
        {
            // The update is started and not awaited; the action is returned without reaching next,
            // so later middleware never sees it.
            UpdateCamerasAsync(next, ebscr.CameraModifyList, ebscr.CameraRemoveList);
            return action;
        }
        private IAction UpdateDeviceCameraRequestedActionProc(Dispatcher next, IAction action, UpdateDeviceCameraRequestedAction uc)
        {
            // Unlike the status result, this action is also forwarded inline while the update
            // runs.
            UpdateCamerasAsync(next, uc.ModifyList, uc.RemoveList);
            return next(action);
        }

        private IAction EdgeBoxDiffDetectedOnImportActionProc(Dispatcher next, IAction action, EdgeBoxDiffDetectedOnImportAction ebddoi)
        {
            UpdateDifferenceFromImportAsync(next, action, ebddoi);
            return action;
        }

        /// <summary>
        /// Adds the camera update only when at least one list is non-empty. With nothing to do,
        /// WhenAll over an empty list completes at once and success is still posted. The update's
        /// results are not inspected, so ImportConfigSucceededAction follows a failed send as well.
        /// </summary>
        private async Task UpdateDifferenceFromImportAsync(Dispatcher next, IAction action, EdgeBoxDiffDetectedOnImportAction ebddoi)
        {
            var tasks = new List<Task>();

            // カメラ
            if (ebddoi.CameraModifyList?.Count > 0 || ebddoi.CameraRemoveList?.Count > 0)
            {
                tasks.Add(UpdateCamerasAsync(next, ebddoi.CameraModifyList, ebddoi.CameraRemoveList));
            }

            await Task.WhenAll(tasks.Where(t => t != null));

            _context.Post(_ =>
            {
                next(new ImportConfigSucceededAction());
            }, null);
        }

        /// <summary>
        /// With no edge protocol, the method returns without posting any result.
        /// </summary>
        private async Task UpdateCamerasAsync(Dispatcher next, List<Camera> modify, List<int> remove)
        {
            Logger.Info($"{_edgeBoxProtocolFactory.GetEdgeBoxProtocol()?.Host}, Start update cameras.");

            var ebp = _edgeBoxProtocolFactory.GetEdgeBoxProtocol();
            if (ebp == null)
            {
                return;
            }

            // Starts as success, so a call with nothing to modify still lets the deletions run.
            var postSuccessResult = new ControlResult(true, HttpStatusCode.OK, new ResponseMessage()
            {
                Code = $"{(int)HttpStatusCode.OK}",
                Message = "Success."
            });

            if (modify?.Count > 0)
            {
                postSuccessResult = await ebp.SendCameras(modify);
            }

            var deleteResults = new List<ControlResult>();
            // A null remove list leaves DeleteResults empty, while an empty list still goes
            // through the helper.
            if (remove != null)
            {
                if (postSuccessResult.IsSuccess)
                {
                    deleteResults = await MiddlewareUtils.DeleteUntilFailureAsync(remove, remove => ebp.DeleteCameras(remove));
                }
                else
                {
                    // When SendCameras failed, no deletion is tried: the IDs are only logged and
                    // DeleteResults stays empty.
                    Logger.Info("DeleteCameras: Interrupted (Skipped all due to SendCamera failure) IDs: [" + string.Join(",", remove) + "]");
                }
            }

            // Posted even when nothing was sent or deleted, carrying the default success result in
            // that case.
            _context.Post(_ =>
            {
                next(new SetCommandExecutedAction()
                {
                    PostResult = postSuccessResult,
                    DeleteResults = deleteResults,
                    SetCommandType = SetCommandType.Cameras
                });
            }, null);
        }
    }
}
