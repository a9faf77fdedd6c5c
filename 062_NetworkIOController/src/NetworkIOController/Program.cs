/*
 * Performs the process-level initialisation that the App static constructor calls before any
 * window exists. The static constructor runs ListThreads.Init before Init can execute. Init runs
 * its steps in a fixed sequence between the begin-init and end-init notifications: console and
 * logging, adapter detection, main-thread setup, interpreter thread, assigner, status bar and
 * profiling commands. It saves the ini files at the end. Any exception is written to standard
 * error and rethrown, so App's type initialisation fails.
 */
using PRIRORA.Diagnostics.Platform;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using System;
using PRIRORA.UtilsLib;
using ListThreads = PRIRORA.Diagnostics.Platform.ListThreads;
using StatusBar = PRIRORA.StatusBarLib.StatusBar;
using ProfilingInit = PRIRORA.Diagnostics.ProfilingInit;
using System.Threading;
using System.Globalization;
using PRIRORA.Telnet;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TermMan;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace NetworkIOController
{
    static class Program
    {
        public const string ApplicationName = "Controller";

        static Program()
        {
            ListThreads.Init();
        }

        public static void Init()
        {
            try
            {
                PRIRORA.UtilsLib.LifetimeManagement.InformBeginInit();

                // Logging and console redirection come first, so the steps after them can write
                // output and trace.
                InitConsoleAndLogging();

                Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.UserFacing, false, null);

                InitMainThread();
                AddExitCommandAndStartInterpreter();
                CreateAssigner();
                InitStatusBar();
                ProfilingInit.AddCommands();

                PRIRORA.UtilsLib.LifetimeManagement.InformEndInit();

                IniFileManager.SaveIniFiles();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Failed to init with {0}", e);
                throw;
            }
        }

        private static void InitConsoleAndLogging()
        {
            Singleton<SeveritySetter>.Instance.EarlyInit(SystemFilePaths.BaseLogFileDir, SystemFilePaths.CurrentLogFileDir, null);

            LogFileArchiver.Init();
            // 128L * 1024 * 1024 is 134,217,728, passed as the archiving size argument.
            LogFileArchiver.ArchiveLogs(128L * 1024 * 1024);

            // Later console output goes through this writer, which wraps the original Console.Out.
            // In development mode a telnet writer is added to it, so the same text also reaches
            // telnet.
            var consoleWriter = new MultiWriter("Console Output to Console & Severity", Console.Out);
            Console.SetOut(consoleWriter);
            Singleton<SeveritySetter>.Instance.LateInit(consoleWriter);

            MultiWriter.SetTraceSource(new SeverityTraceSource("MultiWriter"));
            MultiReader.SetTraceSource(new SeverityTraceSource("MultiReader"));

            // Development mode only: a telnet listener starts on its port. Console input is
            // replaced with a WriteableReader that the listener also receives, so telnet input
            // feeds the console reader.
            if (PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode)
            {
                new TelnetListener(PRIRORA.TalbeVik.Initialisation.TelnetAndSeverityInit.NetworkIoControllerPort);

                consoleWriter.AddWriter(new TelnetWriter());

                var writeableReader = new WriteableReader();
                Console.SetIn(writeableReader);

                TelnetListener.SetReader(writeableReader);
            }

            // The interpreter writes to the same multi-writer, so its output follows the console
            // output.
            Singleton<Interp>.Instance.SetWriter(consoleWriter);
            Singleton<Interp>.Instance.RootPrompt = ApplicationName;
            Singleton<SeveritySetter>.Instance.Add(Singleton<Interp>.Instance.Trace);
        }

        private static void InitMainThread()
        {
            // Fixes the main thread's culture to en-GB, which sets number and date formatting for
            // this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            ThreadManager.Add((string)null);
            Thread.CurrentThread.Name = "Main?";
            ListThreads.AddCommands();
        }

        private static void AddExitCommandAndStartInterpreter()
        {
            Singleton<Interp>.Instance.AddExitCommand();
            // The exit command is added before the interpreter thread starts, so it is available
            // from the first prompt.
            StartCommandInterpreterThread();
        }

        private static void CreateAssigner()
        {
            // The new assigner is not stored here.
            new ControllerAssigner();
        }

        private static void InitStatusBar()
        {
            Singleton<StatusBar>.Instance.Initialise("Controller Status Bar", AssignerRegularity.PerAssigner, 0);
        }

        private static void StartCommandInterpreterThread()
        {
            // A background thread does not keep the process alive, so the interpreter loop cannot
            // prevent the application from exiting.
            var interpreterThread = new Thread(RunCommandInterpreter) { Name = "Command Interpreter", IsBackground = true };
            interpreterThread.Start();
            ThreadManager.Add(interpreterThread);
        }

        private static void RunCommandInterpreter()
        {
            // The thread registers itself with ThreadManager before entering the interpreter loop,
            // in the same way InitMainThread registers the main thread.
            ThreadManager.Add((string)null);
            Singleton<Interp>.Instance.CmdInterpLoop(null, null);
        }
    }
}
