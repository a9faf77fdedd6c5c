/*
 * Starts the controller process and holds it as the only running instance. The static constructor
 * sets up tracing and registers a window unless running in a designer. OnStartup then claims a
 * named system-wide mutex, connects the network configuration, runs two bootstrap stages in order,
 * registers device classification handlers, and shows the main window with its view model. OnExit
 * signals shutdown, releases the mutex only if it was acquired, and closes tracing. The static
 * fields carry the trace source and mutex state from startup to exit.
 */
using System;
using System.IO;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.VirtualKeyboard;
using PRIRORA.SB_16_12.ViewModels;
using PRIRORA.SB_32_24.ViewModels;
using PRIRORA.A16_D16.ViewModels;
using PRIRORA.A32.ViewModels;
using PRIRORA.D64.ViewModels;
using PRIRORA.IODevice.ClientControl;
using NetworkIOController;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using System.Threading;
using System.Windows;
using PRIRORA.Severity;
using PRIRORA.UIFramework;

namespace PRIRORA.Controller
{
    public partial class App
    {
        /// <summary>
        /// Created by the static constructor outside design mode, then used by both OnStartup and
        /// OnExit.
        /// </summary>
        private static readonly SeverityTraceSource s_trace;
        private static Mutex s_controllerMutex;
        /// <summary>
        /// Set only after WaitOne succeeds, so OnExit calls ReleaseMutex only on a mutex this
        /// process acquired. ReleaseMutex on a mutex that is not owned throws.
        /// </summary>
        private static bool s_ownsControllerMutex;

        static App()
        {
            // In design mode s_trace stays unassigned, and OnStartup returns early for the same
            // check.
            if (PRIRORA.UtilsLib.ProcessUtil.IsInDesignMode)
                return;
            

            PaneCollection.AddWindow();
            s_trace = new SeverityTraceSource("App");
            s_trace.Begin();
            s_trace.Switch.Level = System.Diagnostics.SourceLevels.All;
        }

        public App()
        {
        }


        protected override void OnStartup(StartupEventArgs e)
        {


            if (PRIRORA.UtilsLib.ProcessUtil.IsInDesignMode)
                return;
    


            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Start, 0, "Controller App startup");

            // initiallyOwned is false, so ownership comes only from the WaitOne below. The fixed
            // name lets a second process find the same mutex.
            s_controllerMutex = new Mutex(false, "Example Audio Tempest Software");
            // Waits up to three seconds for a running instance to release it. On timeout this
            // process informs the user and shuts down.
            if (s_controllerMutex.WaitOne(TimeSpan.FromSeconds(3), false) == false)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0,
                    "Another instance of related software is running.");
                MessageBox.Show("Another instance of related software is running.", "Example Audio");
                // Shutdown later runs OnExit, which disposes the mutex without releasing it,
                // because the ownership flag is still false.
                Application.Current.Shutdown();
                return;
            }

            s_ownsControllerMutex = true;

            // Connect to TermMan.
            NetworkIOController.NetworkHelper.ConnectConfig();


            try
            {
#pragma warning disable 618
                // The inner call runs the early bootstrap components first. Its result is passed
                // into the server bootstrap run, so the early stage always completes before the
                // later one.
                PRIRORA.UtilsLib.Composition.BootstrapComposition.Run<PRIRORA.UtilsLib.Composition.IServerBootstrapComponent>(
                    PRIRORA.UtilsLib.Composition.BootstrapComposition.Run<PRIRORA.UtilsLib.Composition.IServerEarlyBootstrapComponent>(s_trace), s_trace);
#pragma warning restore 618
            }
            catch (FileNotFoundException ex)
            {
                // A missing file during bootstrap is wrapped with a startup message, and the
                // original is kept as the inner exception.
                throw new ApplicationException("Failed to start application: check Dante installation.", ex);
            }

            // If we want to create a View Model using classification, we need to know about the plug-in
            // here.
            JoinPlugin();

            KeyboardWindow.Init();

            var rd = new DanteEnvironmentViewModel();
            // The view model is attached as DataContext before Load runs and before the window is
            // shown.
            var mW = new MainWindow { DataContext = rd };
            rd.Load();

            MainWindow = mW;
            MainWindow.Show();

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Stop, 0, "Controller App startup");
        }

        private static void JoinPlugin()
        {
            // All eleven handlers are registered in one call, and this happens before OnStartup
            // creates the main view model.
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(
                new SixteenInStageBoxClassificationHandler(),
                new CompensatedSixteenInStageBoxViewModel.ClassificationHandler(),
                new EightInOutStageBoxClassificationHandler(),
                new CompensatedEightInOutStageBoxViewModel.ClassificationHandler(),
                new SB_16_12_A_ClassificationHandler(),
                new SB_16_12_B_ClassificationHandler(),
                new SB_32_24_A_ClassificationHandler(),
                new SB_32_24_B_ClassificationHandler(),
                new A16_D16_ClassificationHandler(),
                new A32_ClassificationHandler(),
                new D64_ClassificationHandler()
                );
                // The monitor is constructed but not stored, so only the work done in its
                // constructor takes effect here.
                new RemoteDeviceClassificationMonitor();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, "Exit.");
            // Shutdown is announced before base.OnExit and before the mutex is released.
            PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(PRIRORA.UtilsLib.ShutdownSource.UserInterfaceProcess);
            base.OnExit(e);
            if (s_ownsControllerMutex)
                s_controllerMutex.ReleaseMutex();
            s_controllerMutex.Dispose();
            s_trace.End();
        }
    }
}
