using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.TalbeVik.Platform.Cryptography;
using PRIRORA.TempestUtils;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.VirtualKeyboard;
using Thread = PRIRORA.UtilsLib.ThreadManager;


namespace NetworkIOUpdater {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class DeviceLayout : Application {
        private static TempestAssigner s_assigner;
        private bool _contentLoaded;

        static DeviceLayout()
        {
            Trace = new SeverityTraceSource("NetworkIOUpdater.App");
            Cryptography.SetCryptographyProvider(new PcCryptography(new SeverityTraceSource("PcCryptography")));
        }

        #region Properties
        public static SeverityTraceSource Trace {
            get;
        }
        #endregion

        #region Methods
        protected override void OnStartup(StartupEventArgs e)
        {
            var loggingInitialised = false;

            try
            {
                base.OnStartup(e);

                if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                {
                    return;
                }

                DateTime startupTime = DateTime.Now;

                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                Thread.Add();
                System.Threading.Thread.CurrentThread.Name = "Main?";
                LifetimeManagement.InformBeginInit();

                TelnetAndSeverityInit.InitTelnetAndSeverity("NetworkIOUpdater", PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode, 2450);

                loggingInitialised = true;

                LogFileArchiver.Init();
                LogFileArchiver.ArchiveLogs();

                Trace.Begin(PRIRORA.TempestUtils.ProcessUtil.GetSystemInformationString());

                NetworkAdapters.Instance.DetectAdapters();

                // functions for listing threads
                ListThreads.AddCommands();
                // Adding thread command interpretor
                StartCommandInterpreter();

                s_assigner = new TempestAssigner();

                ConsoleStorageGenericStorage.LoadValuesFromFile();
                UserStorageGenericStorage.LoadValuesFromFile();
                Bootstrapper.ComposeComponents();

                try {
                    // Run bootstraps in the correct priority order (earliest first).
                    BootstrapComposition.Run<IServerEarlyBootstrapComponent>(Trace);
                    BootstrapComposition.Run<IServerBootstrapComponent>(Trace);
                }
                catch (FileNotFoundException ex) {
                    Trace.TraceEvent(TraceEventType.Critical, 0,
                                     string.Format("Composition failed with FileNotFoundException (\"{0}\"): {1}", ex.FileName, ex));
                    throw new ApplicationException(string.Format("Composition failed with FileNotFoundException (\"{0}\"): {1}",
                                                                 ex.FileName, ex));
                }

                ModalDialog.Instance.InitStandAloneClient(new UpdaterModalDialogDisplay());
                KeyboardWindow.Init();

                var window = new FormEditor();
                window.Load();

                MainWindow = new ImageResolver {DataContext = window};

                MainWindow.Show();

                LifetimeManagement.InformEndInit();
                Trace.StatupComplete(startupTime);
            }
            catch (Exception ex)
            {
                if (loggingInitialised)
                {
                    Trace.TraceEvent(TraceEventType.Critical, 0, string.Format("Init failed with: {0}", ex));
                }
                else
                {
                    // Severity has not been initialised. Output to stderr.
                    Console.Error.WriteLine(ex);
                }
                throw;
            }
        }

        protected override void OnExit(ExitEventArgs e) {
            LifetimeManagement.InformShuttingDown(ShutdownSource.SystemShutdown);

            base.OnExit(e);
            Trace.End();
        }

        /// <summary>
        ///     Defines the work of a thread dedicated for handling text commands.
        /// </summary>
        static void CommandInterpreterLoop() {
            Thread.Add();

            Interp.Instance.CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");
        }

        #region Module Methods

        /// <summary>
        ///     Adds a command for closing the application and starts the command interpreter thread.
        /// </summary>
        static void StartCommandInterpreter() {
            Interp.Instance.AddExitCommand();

            var t = new System.Threading.Thread(CommandInterpreterLoop) {
                Name = "Command Interpreter",
                IsBackground = true
            };

            Thread.Add(t);
            t.Start();
        }


        #endregion // Module Methods
        #endregion

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void PrintEditor() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NetworkIOUpdater;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void SearchResource() {
            System.Windows.SplashScreen el = new System.Windows.SplashScreen("splashscreen.png");
            el.Show(true);
            DeviceLayout app = new DeviceLayout();
            app.PrintEditor();
            app.Run();
        }
    }
}
