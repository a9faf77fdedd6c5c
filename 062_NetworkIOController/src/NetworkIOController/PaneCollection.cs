using PRIRORA.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using PRIRORA.TermMan;
using PRIRORA.UtilsLib;


namespace NetworkIOController
{
    /// <summary>
    /// Entry point for the Network I/O Controller Application.
    /// </summary>
    static class PaneCollection
    {
        public const int TcpIpPort = 2332;
        public const string RootPrompt = "Controller";

        /// <summary>
        /// Start the application
        /// </summary>
        public static void AddWindow()
        {
            // Start-up runs between InformBeginInit and InformEndInit; ini files are saved only
            // after init has ended.
            LifetimeManagement.InformBeginInit();
            // Must run first so all later output goes through the MultiWriter and Severity.
            QuoteSolution();
            Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.GigabitOnly, 
                Singleton<ApplicationRuntimeConfig>.Instance.ProductHardwarePlatform, null);
            PrintEditor();
            PublishXmlFile();
            ExtractActivator();
            UpdateQueue();
            ProfilingInit.AddCommands();
            LifetimeManagement.InformEndInit();
            IniFileManager.SaveIniFiles();
        }

        /// <summary>
        /// Set up the console and Severity
        /// </summary>
        private static void QuoteSolution()
        {
            // EarlyInit runs before the console is redirected; LateInit needs the MultiWriter that
            // replaces Console.Out.
            Singleton<SeveritySetter>.Instance.EarlyInit(null);
            var mw = new MultiWriter("Console Output to Console & Severity", new[] { Console.Out });
            Console.SetOut(mw);
            Singleton<SeveritySetter>.Instance.LateInit(mw);
            MultiWriter.SetTraceSource(new SeverityTraceSource("MultiWriter"));
            MultiReader.SetTraceSource(new SeverityTraceSource("MultiReader"));
            // Only development builds echo output to telnet on TcpIpPort (2332) and take console
            // input from remote terminals.
            if (ProcessUtil.IsInDevelopmentMode)
            {
                var telnetListener = new PRIRORA.Telnet.TelnetListener(TcpIpPort);
                mw.AddWriter(new PRIRORA.Telnet.TelnetWriter());

                var re = new WriteableReader();
                Console.SetIn(re);
                PRIRORA.Telnet.TelnetListener.SetReader(re);
            }
            Singleton<Interp>.Instance.SetWriter(mw);
            Singleton<Interp>.Instance.RootPrompt = RootPrompt;
            Singleton<SeveritySetter>.Instance.Add(Singleton<Interp>.Instance.Trace);
        }

        /// <summary>
        /// Set up the main thread and its diagnostics commands.
        /// </summary>
        private static void PrintEditor()
        {
            // Applies to this thread only; threads created later don't inherit it.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            ThreadManager.Add(); // In case it is used
            Thread.CurrentThread.Name = "Main?";
            ListThreads.AddCommands();
        }

        /// <summary>
        /// Provide all commands to the command interpreter.
        /// </summary>
        private static void PublishXmlFile()
        {
            // Added before the interpreter thread starts, so exit is available from the first
            // prompt.
            Singleton<Interp>.Instance.AddExitCommand();
            AllocateDevice();
        }

        /// <summary>
        /// Create the application's Assigner.
        /// </summary>
        private static void ExtractActivator()
        {
            // The instance is never used; constructing it is the point.
            var dummy = new ActivatorType();
        }

        /// <summary>
        /// Start the Status Bar
        /// </summary>
        private static void UpdateQueue()
        {
            Singleton<PRIRORA.StatusBarLib.StatusBar>.Instance.Initialise("Controller Status Bar",
                AssignerRegularity.Moderate,
                0);
        }

        /// <summary>
        /// Start the Command Interpreter loop in a new thread.
        /// </summary>
        private static void AllocateDevice()
        {
            Thread thread = new Thread(OpenWindow);
            thread.Name = "Command Interpreter";
            // Background, so this thread won't keep the process alive after the foreground threads
            // end.
            thread.IsBackground = true;
            thread.Start();
            ThreadManager.Add(thread);
        }

        /// <summary>
        /// Run the command interpreter.
        /// </summary>
        static private void OpenWindow()
        {
            ThreadManager.Add();
            Singleton<Interp>.Instance.CmdInterpLoop(null, null);
        }
    }
}
