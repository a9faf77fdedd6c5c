/*
 * WPF application class for the updater. The static constructor creates the shared Trace source
 * and sets the cryptography provider before any instance exists. OnStartup runs a fixed sequence:
 * culture and thread setup, logging, adapter detection, the command interpreter, the assigner and
 * stored values, provider replacement, composition, dialogs and keyboard, and finally the main
 * window. OnExit announces shutdown and then ends the trace.
 */
namespace NetworkIOUpdater
{
    #region using

    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using PRIRORA.CmdInterp;
    using PRIRORA.Diagnostics;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.ModalDialogLib;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik;
    using PRIRORA.TalbeVik.Cryptography;
    using PRIRORA.TalbeVik.Initialisation;
    using PRIRORA.TalbeVik.Platform.Cryptography;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform.Composition;
    using PRIRORA.VirtualKeyboard;

    #endregion

    /// <summary>
    /// Provides the main application window for the program.
    /// </summary>
    public partial class PluginSerializer : Application
    {
        #region Constructors

        /// <summary>
        /// Runs once before the class is first used, so Trace and the cryptography provider are
        /// ready by the time OnStartup runs.
        /// </summary>
        static PluginSerializer()
        {
            Trace = new SeverityTraceSource("NetworkIOUpdater.App", SourceLevels.Information);

            Cryptography.SetCryptographyProvider(new PcCryptography(new SeverityTraceSource("PcCryptography", SourceLevels.Information)));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the 'global' instance of <see cref="SeverityTraceSource"/> class to trace application-specific information.
        /// </summary>
        public static SeverityTraceSource Trace { get; }

        #endregion

        #region Overrides of Application

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Startup" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs" /> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Tells the catch block whether severity logging is up yet; until it is, errors go to
            // standard error instead of Trace.
            bool isTelnetAndTimStarted = false;

            try
            {
                base.OnStartup(e);

                // Quit on design mode
                if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                {
                    // In the designer, everything after base.OnStartup is skipped.
                    return;
                }

                // Start time that is passed to StatupComplete at the end of startup.
                DateTime start = DateTime.Now;
                // Fixes the main thread's culture so its formatting and parsing do not depend on
                // the machine's settings.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

                ThreadManager.Add((string)null);
                Thread.CurrentThread.Name = @"Main?";

                // Paired with InformEndInit after the window is shown, bracketing the whole
                // initialisation.
                LifetimeManagement.InformBeginInit();
                TelnetAndSeverityInit.InitTelnetAndSeverity("NetworkIOUpdater",
                                                            ProcessUtil.IsInDevelopmentMode);

                // Set only after InitTelnetAndSeverity returns, so a failure inside that call is
                // still reported on standard error.
                isTelnetAndTimStarted = true;

                LogFileArchiver.Init();
                LogFileArchiver.ArchiveLogs(134217728L);

                Trace.Begin(PRIRORA.TempestUtils.ProcessUtil.GetSystemInformationString());

                Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.Core);

                ListThreads.AddCommands();
                // Returns at once; the interpreter runs on its own background thread, so it does
                // not keep the process alive.
                StartCommandInterpreter();
                // Held in a static field, so the assigner lives as long as the application.
                s_assigner = new ContextList();
                ConsoleStorageGenericStorage.LoadValuesFromFile();
                UserStorageGenericStorage.LoadValuesFromFile();
               
                // Registers the local host provider and core components before the bootstrap
                // components below run.
                PackageStream.ReplaceContext();

                try
                {
                    // Early bootstrap components all run before the regular ones.
                    BootstrapComposition.Run<IServerEarlyBootstrapComponent>(Trace);
                    BootstrapComposition.Run<IServerBootstrapComponent>(Trace);
                }
                catch (FileNotFoundException fnfe)
                {
                    Trace.TraceEvent(TraceEventType.Critical, 0, $"Composition failed with FileNotFoundException (\"{fnfe.FileName}\"): {fnfe}");
                    // Rethrown as an ApplicationException that carries the missing file name; the
                    // outer catch then logs it again as critical and rethrows it.
                    throw new ApplicationException(
                                                   $"Composition failed with FileNotFoundException (\"{fnfe.FileName}\"): {fnfe}");
                }

                // ImageSerializer decides for each dialog type whether it gets a window or a
                // headless display.
                Singleton<ModalDialog>.Instance.InitStandAloneClient(new ImageSerializer());
                KeyboardWindow.Init();

                PathTree applicationViewModel = new PathTree();
                // The view model is loaded before it becomes the window's DataContext.
                applicationViewModel.Load();

                MainWindow = new RegistryStream { DataContext = applicationViewModel };
                MainWindow.Show();

                LifetimeManagement.InformEndInit();

                Trace.StatupComplete(start);

            }
            catch (Exception ex)
            {
                if (isTelnetAndTimStarted)
                {
                    Trace.TraceEvent(TraceEventType.Critical, 0, $"Init failed with: {ex}");
                }
                else
                {
                    Console.Error.WriteLine(ex);
                }

                // Rethrows so that a failed startup propagates instead of leaving the application
                // running without a window.
                throw;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Exit" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.ExitEventArgs" /> that contains the event data.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            // Inform all interested parties we are shutting down
            LifetimeManagement.InformShuttingDown(ShutdownSource.WindowsNormal);

            base.OnExit(e);

            // Ended last, so the shutdown notice and base exit handling can still write to the
            // trace.
            Trace.End();
        }
        #endregion 

        #region Helper Methods

        private static void RunCommandInterpreter()
        {
            ThreadManager.Add((string)null);
            // Registers this thread with ThreadManager, then runs the interpreter loop with the
            // process's command-line arguments and "-B".
            Singleton<Interp>.Instance.CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");
        }

        private static void StartCommandInterpreter()
        {
            // The exit command is added before the interpreter thread starts.
            Singleton<Interp>.Instance.AddExitCommand();

            Thread thread = new Thread(RunCommandInterpreter)
            {
                Name = @"Command Interpreter",
                IsBackground = true
            };

            // The thread object is registered before Start; RunCommandInterpreter also registers
            // itself once it is running.
            ThreadManager.Add(thread);

            thread.Start();
        }

        #endregion

        #region Contextlist Properties

        /// <summary>
        /// List of actual assignments
        /// </summary>
        private static ContextList s_assigner;

        #endregion
    }
}
