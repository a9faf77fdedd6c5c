/*
 * Starts the WPF controller application. The static constructor sets up the cryptography provider,
 * the store context and the "App" trace source before any instance code runs. OnStartup then takes
 * a named mutex and loads stored settings. It initialises core components, runs bootstrap
 * composition and registers device classification handlers, then shows the root view bound to a
 * FunctionStream. OnExit announces shutdown, releases the mutex only if startup acquired it, and
 * ends the trace. The mutex and its ownership flag are static state shared by startup and exit.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Platform.Cryptography;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.VirtualKeyboard;

namespace NetworkIOController
{
    /// <summary>
    /// An interaction logic for App.xaml instance.
    /// </summary>
    public partial class DeviceManager
    {
        #region Static

        static DeviceManager()
        {
            // In the designer none of the static setup runs, so s_trace stays null there.
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode) return;

            // A static constructor finishes before any instance member runs, so the provider is in
            // place before OnStartup.
            Cryptography.SetCryptographyProvider(new PcCryptography(new SeverityTraceSource("PcCryptography", SourceLevels.Information)));
            StoreProvider.ProcessContext();

            s_trace = new SeverityTraceSource("App");
            s_trace.Begin(PRIRORA.TempestUtils.ProcessUtil.GetSystemInformationString());
            // The level is raised after Begin, so the Begin message is written under the level the
            // source had by default.
            s_trace.Switch.Level = SourceLevels.All;
        }

        #endregion //Static

        #region Instance

        #region Methods: protected

        protected override void OnStartup(StartupEventArgs e)
        {
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode) return;

            s_trace.TraceEvent(TraceEventType.Start, 0, "Controller App startup");
            // Passing false for initial ownership means this process owns the mutex only if the
            // WaitOne below succeeds.
            s_controllerMutex = new Mutex(false, "Solid State Logic Tempest Software");
            // The result is kept because OnExit must release only a mutex it owns; releasing an
            // unowned one throws.
            s_ownsControllerMutex = s_controllerMutex.WaitOne(TimeSpan.FromSeconds(3), false);
            if (!s_ownsControllerMutex)
            {
                s_trace.TraceEvent(TraceEventType.Critical, 0, "Another instance of related software is running.");
                MessageBox.Show("Another instance of related software is running.", "Northwind Audio");
                Current.Shutdown();
            }

            // The config directory is created before the two stores below load their values from
            // file.
            SystemFilePaths.CheckCreateDataDir(SystemFilePaths.ConfigFileDir, null, null, null);
            PRIRORA.GenericFunctionLib.ConsoleStorageGenericStorage.LoadValuesFromFile();
            PRIRORA.GenericFunctionLib.UserStorageGenericStorage.LoadValuesFromFile();

            // Core components are initialised before the bootstrap components that run next.
            NodeToken.InitialiseCoreComponents();

            try
            {
                // Early bootstrap components run before the main ones.
                BootstrapComposition.Run<IServerEarlyBootstrapComponent>(s_trace);
                BootstrapComposition.Run<IServerBootstrapComponent>(s_trace);
            }
            catch (FileNotFoundException ex)
            {
                // A file missing during composition is rethrown with a message that points at the
                // Dante installation, keeping the original exception as the inner one.
                throw new ApplicationException("Failed to start application: check Dante installation.", ex);
            }

            RegisterClassificationHandlers();

            KeyboardWindow.Init();

            var rootDanteDomainsViewModel = new FunctionStream();

            var rootView = new PaneLoader
            {
                DataContext = rootDanteDomainsViewModel
            };

            // The view model is bound to the view before Load builds and assigns its controls.
            rootDanteDomainsViewModel.Load();

            MainWindow = rootView;
            MainWindow.Show();
            s_trace.TraceEvent(TraceEventType.Stop, 0, "Controller App startup");
        }

        /// <summary>
        /// Registers twelve device classification handlers in one call, then creates a
        /// RemoteDeviceClassificationMonitor whose reference is not kept here.
        /// </summary>
        private static void RegisterClassificationHandlers()
        {
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(new ClassificationsHandler[]
            {
                new PRIRORA.DanteStageBoxGUI.ViewModels.SixteenInStageBoxClassificationHandler(),
                new PRIRORA.DanteStageBoxGUI.ViewModels.CompensatedSixteenInStageBoxViewModel.ClassificationHandler(),
                new PRIRORA.DanteStageBoxGUI.ViewModels.EightInOutStageBoxClassificationHandler(),
                new PRIRORA.DanteStageBoxGUI.ViewModels.CompensatedEightInOutStageBoxViewModel.ClassificationHandler(),
                new PRIRORA.SB_16_12.ViewModels.SB_16_12_A_ClassificationHandler(),
                new PRIRORA.SB_16_12.ViewModels.SB_16_12_B_ClassificationHandler(),
                new PRIRORA.SB_32_24.ViewModels.SB_32_24_A_ClassificationHandler(),
                new PRIRORA.SB_32_24.ViewModels.SB_32_24_B_ClassificationHandler(),
                new PRIRORA.A16_D16.ViewModels.A16_D16_ClassificationHandler(),
                new PRIRORA.A32.ViewModels.A32_ClassificationHandler(),
                new PRIRORA.D64.ViewModels.D64_ClassificationHandler(),
                new PRIRORA.PatchR.ViewModels.PatchR_FullClassificationHandler()
            });

            _ = new RemoteDeviceClassificationMonitor();
        }

        /// <summary>
        /// Shutdown is announced and the base handler runs before the mutex is released and the
        /// trace is closed.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Critical, 0, "Exit.");
            LifetimeManagement.InformShuttingDown(ShutdownSource.InitiatedByProcess);
            base.OnExit(e);
            // Releasing an unowned mutex throws, so this is skipped when the startup wait failed;
            // Dispose still runs in both cases.
            if (s_ownsControllerMutex)
                s_controllerMutex.ReleaseMutex();
            s_controllerMutex.Dispose();
            s_trace.End();
        }

        #endregion //Methods

        #region Fields

        /// <summary>
        /// Assigned only in the static constructor, outside design mode.
        /// </summary>
        private static readonly SeverityTraceSource s_trace;
        private static Mutex s_controllerMutex;
        private static bool s_ownsControllerMutex;

        #endregion //Fields

        #endregion //Instance
    }
}
