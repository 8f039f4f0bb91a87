/*
 * Resolves MainWindow as the shell and keeps a single running copy by means of a named mutex. The
 * copy that takes the mutex keeps the system and display awake until exit, while any later copy
 * restores and raises the earlier copy's window and shuts down. UI-thread and unobserved task
 * exceptions are logged.
 */
using NLog;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Redux;
using RoleSettingApp.Interactions;
using RoleSettingApp.Models;
using RoleSettingApp.Models.Middlewares;
using RoleSettingApp.Models.States;
using RoleSettingApp.ViewModels;
using RoleSettingApp.Views;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace RoleSettingApp
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Passed to ShowWindowAsync to restore a minimised window.
        /// </summary>
        private const int _sw_restore = 9;

        /// <summary>
        /// Not owned on creation; the startup handler takes it, and the field is null once this
        /// copy has decided to quit.
        /// </summary>
        private Mutex? mutex = new Mutex(false, "870E9E29-30B6-465A-8FAD-48957F69A1B8");

        [Flags]
        public enum ExecutionState : uint
        {
            Null = 0,
            SystemRequired = 1,
            DisplayRequired = 2,
            Continuous = 0x80000000,
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);

        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<ICameraProtocolFactory>(CameraProtocolFactory.Instance);
            containerRegistry.RegisterInstance<IEdgeBoxProtocolFactory>(EdgeBoxProtocolFactory.Instance);
            containerRegistry.RegisterInstance<IFileIO>(FileIO.Instance);
            containerRegistry.RegisterInstance<IExecuteProcess>(ExecuteProcess.Instance);
            containerRegistry.RegisterInstance<IWindowProcess>(WindowProcess.Instance);
            containerRegistry.Register<IMonitorAlive, MonitorAliveInformation>("MonitorAliveInformation");
            containerRegistry.RegisterSingleton<ICommonFileDialogService, CommonFileDialogService>();
            containerRegistry.RegisterDialog<MessageDialog, MessageDialogViewModel>("MessageDialog");
            containerRegistry.RegisterDialog<ExportDialog, ExportDialogViewModel>("ExportDialog");
            containerRegistry.RegisterDialog<ImportDialog, ImportDialogViewModel>("ImportDialog");
            containerRegistry.RegisterDialog<CameraConnectionInformation, CameraConnectionInformationViewModel>("CameraConnectionInformation");
            containerRegistry.RegisterDialog<PoseDeviceInfoDialog, PoseDeviceInfoDialogViewModel>("PoseDeviceInfoDialog");
            containerRegistry.RegisterDialog<PtzSettingDialog, PtzSettingDialogViewModel>("PtzSettingDialog");
            containerRegistry.RegisterDialog<CameraMeasurementDialog, CameraMeasurementDialogViewModel>("CameraMeasurementDialog");
            containerRegistry.RegisterDialog<VerifyPrerequisitesDialog, VerifyPrerequisitesDialogViewModel>("VerifyPrerequisitesDialog");
            // Built on first resolve, from the main window's view model on the UI thread.
            containerRegistry.RegisterSingleton<IStore<State>>(container => StoreFactory.Create(
                containerRegistry,
                container.Resolve<IFileIO>(),
                container.Resolve<IDialogService>(),
                container.Resolve<IExecuteProcess>(),
                container.Resolve<IEdgeBoxProtocolFactory>(),
                container.Resolve<ICameraProtocolFactory>(),
                KeyBoardMiddleware.Instance.GetKey));
        }

        private static Process? GetPreviousProcess()
        {
            var current = Process.GetCurrentProcess();

            foreach (var process in Process.GetProcessesByName(current.ProcessName))
            {
                // Same executable path and not this process; if neither path is readable, both are
                // null and compare as equal.
                if (process.Id != current.Id
                    && string.Compare(process.MainModule?.FileName, current.MainModule?.FileName) == 0)
                {
                    return process;
                }
            }

            return null;
        }

        private void PrismApplicationStartup(object sender, StartupEventArgs e)
        {
            LoggerManager.InitializeLogger();

            Current.DispatcherUnhandledException += (o, eh) =>
            {
                LogManager.GetCurrentClassLogger().Error(eh.Exception);
            };

            TaskScheduler.UnobservedTaskException += (o, eh) =>
            {
                LogManager.GetCurrentClassLogger().Error(eh.Exception);
            };

            // A zero timeout tests without waiting and is true only when no other copy holds the
            // mutex.
            if (mutex!.WaitOne(0, false))
            {
                // Continuous keeps these flags in force until they are reset on exit.
                SetThreadExecutionState(ExecutionState.SystemRequired | ExecutionState.DisplayRequired | ExecutionState.Continuous);
                return;
            }

            var previous = GetPreviousProcess();
            if (previous is not null && previous.MainWindowHandle != IntPtr.Zero)
            {
                if (IsIconic(previous.MainWindowHandle))
                {
                    ShowWindowAsync(previous.MainWindowHandle, _sw_restore);
                }

                SetForegroundWindow(previous.MainWindowHandle);
            }

            // Clearing the field stops the exit handler from releasing a mutex this copy never
            // acquired.
            mutex.Close();
            mutex = null;
            Shutdown();
        }

        private void PrismApplicationExit(object sender, ExitEventArgs e)
        {
            if (mutex is not null)
            {
                // Continuous alone clears the earlier keep-awake request.
                SetThreadExecutionState(ExecutionState.Continuous);
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }
    }
}
