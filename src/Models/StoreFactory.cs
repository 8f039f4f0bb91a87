/*
 * Builds the application's store: the root reducer, a new State and the middlewares in the order
 * the program runs them. App registers the store it builds; tests build it the same way. It must
 * be called on the UI thread, as the middlewares capture its synchronization context.
 */
using Prism.Ioc;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.Reducers;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Models
{
    public static class StoreFactory
    {
        /// <summary>
        /// Builds the store with the given middlewares alone; the last given is the outermost and
        /// sees an action first.
        /// </summary>
        public static IStore<State> Create(params Middleware<State>[] middlewares)
        {
            return new Store<State>(RootReducer.Instance.ReduceState, new State(), middlewares);
        }

        /// <summary>
        /// Builds the program's store. From the outermost in: log, keyboard, browser link, files,
        /// EdgeBox reads, EdgeBox writes, device cameras, camera connections, camera commands,
        /// video, camera information, connection checks, and the closing log.
        /// </summary>
        public static IStore<State> Create(
            IContainerRegistry containerRegistry,
            IFileIO fileIO,
            IDialogService dialogService,
            IExecuteProcess executeProcess,
            IEdgeBoxProtocolFactory edgeBoxProtocolFactory,
            ICameraProtocolFactory cameraProtocolFactory,
            Middleware<State> keyBoardMiddleware)
        {
            var mco = new McoMiddleware(edgeBoxProtocolFactory, dialogService);
            var camera = new CameraMiddleware(cameraProtocolFactory);
            return Create(
                LogMiddleware.AfterMiddlewareLogMiddleware,
                new ConnectionConfirmationMiddleware(cameraProtocolFactory).ConfirmConnection,
                new InformationMiddleware(cameraProtocolFactory).FetchInformation,
                new VideoMiddleware(cameraProtocolFactory).FetchImage,
                camera.ExecuteCommand,
                camera.ManageConnect,
                new DeviceMiddleware(edgeBoxProtocolFactory).SendDevice,
                mco.SendMco,
                mco.FetchMco,
                new FileMiddleware(containerRegistry, fileIO, dialogService).FileIOMiddleware,
                new GeneralMiddleware(executeProcess).OpenSettingPageLinkMiddleware,
                keyBoardMiddleware,
                LogMiddleware.BeforeMiddlewareLogMiddleware);
        }
    }
}
