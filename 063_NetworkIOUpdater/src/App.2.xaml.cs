/*
 * Starts the NetworkIOUpdater WPF application and shuts it down. The static constructor creates
 * the shared Trace source and installs the PC cryptography provider before any startup code runs.
 * OnStartup then runs a fixed sequence: it sets the culture, registers the thread, initialises
 * telnet and severity, archives logs, detects adapters, starts the command interpreter, loads
 * storage, sets up core components and bootstrap composition, sets up dialogs and finally opens
 * the main window. Any startup failure is written to Trace if telnet and severity setup finished,
 * otherwise to standard error, and is then rethrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;

using PRIRORA.GenericFunctionLib;

using PRIRORA.CmdInterp;

using GUIFramework.ModalDialog;

using PRIRORA.Diagnostics.Platform;
using PRIRORA.SolraLor;

using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.TalbeVik.Platform.Cryptography;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.UtilsLib.Platform.Composition;


namespace NetworkIOUpdater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created once in OnStartup, after the command interpreter thread has started.
        /// </summary>
        private static UpdaterAssigner s_assigner;
        #region Static Members
        /// <summary>
        /// The global instance of the severity trace source for this
        /// application.
        /// </summary>
        public static SeverityTraceSource Trace { get; private set; }
        #endregion Static Members


        /// <summary>
        /// Binds a method to be triggered at class loading time.
        /// See http://msdn.microsoft.com/en-us/library/k9x6w0hc.aspx
        /// for details.
        /// </summary>
        static App()
        {
            Trace = new SeverityTraceSource("NetworkIOUpdater.App");
            Cryptography.SetCryptographyProvider(new PcCryptography(new SeverityTraceSource("PcCryptography")));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            var isTalbeVikInitialised = false;
            try
            {
                base.OnStartup(e);
                // In the designer the base startup still runs, but none of the application
                // initialisation below does.
                if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                {
                    return;
                }
                // measure how long startup takes and output it later
                DateTime startTime = DateTime.Now;

                // Only the main thread gets the fixed en-GB culture, so formatting on this thread
                // does not depend on the machine's locale.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

                // add main thread Reg object
                ThreadManager.Add((string)null);
                Thread.CurrentThread.Name = "Main?";

                // Paired with InformEndInit at the end of the try block, which is skipped if any
                // step throws.
                PRIRORA.UtilsLib.LifetimeManagement.InformBeginInit();

                TelnetAndSeverityInit.InitTelnetAndSeverity
                    (
                        "NetworkIOUpdater",
                        PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode,
                        TelnetAndSeverityInit.NetworkIoUpdaterPort
                    );

                // Set only after InitTelnetAndSeverity returns, so the catch block knows whether
                // Trace output can be used.
                isTalbeVikInitialised = true;

                LogFileArchiver.Init();
                // Init must run before ArchiveLogs.
                LogFileArchiver.ArchiveLogs();

                Trace.Begin(PRIRORA.TempestUtils.ProcessUtil.GetSystemInformationString());

                Singleton<NetworkAdapters>.Instance.DetectAdapters
                    (
                        DetectionScope.Rtp,
                        false,
                        null
                    );

                ListThreads.AddCommands();

                // From here the interpreter loop runs on its own thread alongside the rest of
                // startup.
                StartCommandInterpreter();
                s_assigner =
                    new UpdaterAssigner();
                ConsoleStorageGenericStorage.LoadValuesFromFile();
                UserStorageGenericStorage.LoadValuesFromFile();

                // Registers UpdaterLocalHostProvider, initialises core components with
                // NicsSpecificationProvider and composes the device update drivers.
                CoreComponentsSetup.Initialise();

                try
                {
                    // Early bootstrap components all run before the regular server bootstrap
                    // components.
                    BootstrapComposition.Run<IServerEarlyBootstrapComponent>(Trace);
                    BootstrapComposition.Run<IServerBootstrapComponent>(Trace);
                }
                catch (FileNotFoundException fnfe)
                {
                    Trace.TraceEvent(TraceEventType.Critical, 0,
                        String.Format(
                            "Composition failed with FileNotFoundException (\"{0}\"): {1}",
                            fnfe.FileName, fnfe));
                    // The text is logged as Critical and then rethrown, so the outer catch logs it
                    // a second time inside "Init failed with".
                    throw new ApplicationException(
                            String.Format(
                                "Composition failed with FileNotFoundException (\"{0}\"): {1}",
                                fnfe.FileName, fnfe));
                }
                
                Singleton<ModalDialog>.Instance.InitStandAloneClient(new UpdaterModalDialogDisplay());
                PRIRORA.VirtualKeyboard.KeyboardWindow.Init();

                var form = new UpdaterMainViewModel();
                form.Load();

                // The view model is loaded before the window is created and bound to it.
                MainWindow = new MainWindow { DataContext = form };
                MainWindow.Show();

                PRIRORA.UtilsLib.LifetimeManagement.InformEndInit();

                Trace.StatupComplete(startTime);
            }
            catch (Exception ex)
            {
                if (isTalbeVikInitialised)
                {
                    Trace.TraceEvent(TraceEventType.Critical, 0, String.Format("Init failed with: {0}", ex));
                }
                else
                {
                    Console.Error.WriteLine(ex);
                }
                // A bare throw keeps the original stack trace, and the exception still ends
                // startup.
                throw;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Shutdown is announced before base.OnExit, and Trace.End runs last so tracing stays
            // available during exit.
            PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.Standard);

            base.OnExit(e);

            Trace.End();
        }

        private static void RunCommandInterpreter()
        {
            // Registers the interpreter thread with ThreadManager, in the same way as the main
            // thread in OnStartup.
            ThreadManager.Add((string)null);
            Singleton<Interp>.Instance
                .CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");
        }

        private static void StartCommandInterpreter()
        {
            Singleton<Interp>.Instance.AddExitCommand();

            // As a background thread, the interpreter does not keep the process alive once the
            // application exits.
            Thread cmdThread = new Thread(RunCommandInterpreter)
            {
                Name = "Command Interpreter",
                IsBackground = true,
            };

            // Registered with ThreadManager before Start, so the registration exists before
            // RunCommandInterpreter runs.
            ThreadManager.Add(cmdThread);

            cmdThread.Start();
        }
    }
}
