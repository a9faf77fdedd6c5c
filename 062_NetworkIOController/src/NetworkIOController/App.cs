/*
 * Starts the WPF controller application and owns its process-wide setup and shutdown. The static
 * constructor sets the cryptography provider, runs Program.Init and creates the trace source, all
 * before OnStartup runs. OnStartup then allows a single running instance through a named mutex,
 * loads stored settings, initialises core components, runs bootstrap composition, registers device
 * classification handlers and builds the main window from stored size, position and state. Window
 * events write each later change back to the user settings, and OnExit saves those settings,
 * reports shutdown and releases the mutex only when this instance acquired it.
 */
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Platform.Cryptography;
using PRIRORA.TempestDante.IODevice.ViewModels;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.ModalDialogLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.VirtualKeyboard;

namespace NetworkIOController
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Stays null in design mode, because the static constructor returns before assigning it;
        /// OnStartup returns early in the same case and so never uses it.
        /// </summary>
        private static readonly SeverityTraceSource s_trace;

        static readonly DanteUserSettingsUtils s_userSettingsUtils = DanteUserSettingsUtils.Instance;

        /// <summary>
        /// Protects from multiple instances of client controller.
        /// </summary>
        private static Mutex s_controllerMutex;

        /// <summary>
        /// True once this instance has acquired s_controllerMutex.
        /// </summary>
        private static bool s_ownsControllerMutex;

        static App()
        {
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                return;
            }

            // The provider is set before Program.Init, so everything initialised from there on
            // already has cryptography available.
            Cryptography.SetCryptographyProvider(new PcCryptography(new SeverityTraceSource("PcCryptography", SourceLevels.Information)));

            // Any exception from Program.Init escapes this static constructor, so the App type
            // fails to initialise and the application cannot start.
            Program.Init();

            s_trace = new SeverityTraceSource("App");
            s_trace.Begin(PRIRORA.TempestUtils.ProcessUtil.GetSystemInformationString());
            // The level is set after Begin, so the setting applies from the next trace event on.
            s_trace.Switch.Level = SourceLevels.All;    // Force general trace enable: trace writer settings where they originate otherwise over-ride
        }

        /// <summary>
        /// Called when the application starts. Creates and shows the main window.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                return;
            }

            s_trace.TraceEvent(TraceEventType.Start, 0, "Controller App startup");

            // A named mutex is visible to every process in the same session, so a second copy of
            // the software opens this same mutex.
            s_controllerMutex = new Mutex(false, "Example Audio Tempest Software");

            // Waits up to three seconds for another holder to release it. On timeout the
            // application shuts down without building any components, and OnExit still runs;
            // s_ownsControllerMutex is false there, so the mutex is disposed but not released.
            if (!s_controllerMutex.WaitOne(TimeSpan.FromSeconds(3), false))
            {
                s_trace.TraceEvent(TraceEventType.Critical, 0, "Another instance of related software is running.");
                MessageBox.Show("Another instance of related software is running.", "Example Audio");
                Current.Shutdown();
                return;
            }

            // OnExit reads this flag, because ReleaseMutex is valid only on a thread that owns the
            // mutex.
            s_ownsControllerMutex = true;

            try
            {
                // Creating the directory that already exists does nothing. A failure here is only
                // logged, and startup continues to the settings loads below.
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", ex);
            }


            ConsoleStorageGenericStorage.LoadValuesFromFile();
            UserStorageGenericStorage.LoadValuesFromFile();

            // Runs after both stored value sets are loaded and before bootstrap composition, so
            // the registered providers and factories exist when composition runs.
            CoreComponents.Initialise();


            try
            {
                BootstrapComposition.Run<IServerBootstrapComponent>(s_trace);
            }
            catch (FileNotFoundException ex)
            {
                // Only a missing file is wrapped with an installation hint; other exceptions from
                // composition propagate unchanged.
                throw new ApplicationException("Failed to start application: check Dante installation.", ex);
            }

            RegisterClassificationHandlers();

            //Modal Dialog stuff
            Singleton<ModalDialog>.Instance.InitStandAloneClient(new ControllerModalDialogDisplay());

            KeyboardWindow.Init(KeyboardWindow.NoKeyboardLanguageFunctionId);


            // The view model is attached as DataContext before Load runs, so bindings observe the
            // data as it loads.
            var deviceTreeViewModel = new ControllerMainViewModel();
            var mainWindow = new MainWindow();
            mainWindow.DataContext = deviceTreeViewModel;
            deviceTreeViewModel.Load();

            Current.MainWindow = mainWindow;
            Current.MainWindow.MinHeight = DanteUserSettingsUtils.MainWindowMinHeight;
            Current.MainWindow.MinWidth = DanteUserSettingsUtils.MainWindowMinWidth;

            Current.MainWindow.WindowState = s_userSettingsUtils.MainWindowState;

            // Stored size and position are applied only when the window is not maximised. Each
            // dimension is capped at the virtual screen size, so a stored height of 1200 on a
            // 1080-high virtual screen becomes 1080.
            if (Current.MainWindow.WindowState != WindowState.Maximized)
            {
                Current.MainWindow.Height = Math.Min(s_userSettingsUtils.MainWindowSize.Height, SystemParameters.VirtualScreenHeight);
                Current.MainWindow.Width = Math.Min(s_userSettingsUtils.MainWindowSize.Width, SystemParameters.VirtualScreenWidth);

                Current.MainWindow.Top = s_userSettingsUtils.MainWindowTop;
                Current.MainWindow.Left = s_userSettingsUtils.MainWindowLeft;

                // The window is moved back only when its centre is past the far edge. For example,
                // with a screen height of 1080, a height of 600 and a Top of 900, the centre is
                // 1200, so Top becomes max(1080 - 600, 0) = 480. The Max keeps Top from going
                // negative when the window is taller than the screen.
                if ((Current.MainWindow.Top + Current.MainWindow.Height / 2) > SystemParameters.VirtualScreenHeight)
                {
                    Current.MainWindow.Top = Math.Max(SystemParameters.VirtualScreenHeight - Current.MainWindow.Height, 0);
                }
                if ((Current.MainWindow.Left + Current.MainWindow.Width / 2) > SystemParameters.VirtualScreenWidth)
                {
                    Current.MainWindow.Left = Math.Max(SystemParameters.VirtualScreenWidth - Current.MainWindow.Width, 0);
                }
            }

            // The handlers are attached only after the stored values are applied, so restoring
            // placement does not write back to the settings.
            Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
            Current.MainWindow.StateChanged += MainWindow_StateChanged;
            Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            Current.MainWindow.Show();

            s_trace.TraceEvent(TraceEventType.Stop, 0, "Controller App startup");
        }

        /// <summary>
        /// Add classification handlers with the classification handler container.
        /// The order they are added determines which handler to use when ambiguity exists over which handler to use.
        /// </summary>
        private static void RegisterClassificationHandlers()
        {
            // The monitor is created after the handlers are registered, and the instance is not
            // stored here.
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(
                new ClassificationsHandler[]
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
                }
            );

            new RemoteDeviceClassificationMonitor();
        }

        /// <summary>
        /// Called by Windows when shutting down.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            // OnExit also runs after the duplicate-instance shutdown in OnStartup, so every step
            // here must work when startup stopped early.
            s_trace.TraceEvent(TraceEventType.Critical, 0, "Exit.");

            //Save current user settings to ConfigurationFile when closing the application.
            s_userSettingsUtils.WriteDanteDeviceUserSettingsToConfigurationFile(null, null);
            PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.UserGesture);

            // The mutex is released only after the settings are written and shutdown is reported,
            // so a waiting instance cannot start before this one has saved its settings.
            base.OnExit(e);

            // The mutex is released, when this instance owns it, before it is disposed, so a
            // waiting instance acquires it normally.
            if (s_ownsControllerMutex)
            {
                s_controllerMutex.ReleaseMutex();
                s_ownsControllerMutex = false;
            }
            s_controllerMutex.Dispose();
            s_trace.End();
        }

        /// <summary>
        /// Each resize, move or state change is sent straight to the user settings object; OnExit
        /// then writes the settings to the configuration file.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            s_userSettingsUtils.SetMainWindowSizeProperty(e.NewSize);
        }
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            s_userSettingsUtils.SetMainWindowLocationProperties(Current.MainWindow.Top, Current.MainWindow.Left);
        }
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            s_userSettingsUtils.SetMainWindowStateProperty(Current.MainWindow.WindowState);
        }
    }
}
