namespace PRIRORA.TalbeVik
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    using PRIRORA.CmdInterp;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik.Initialisation;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Base class for an PRIRORA application.
    /// </summary>
    public abstract class PriroraApp
    {
        private readonly InitTimer initTimer;
        private readonly InitSection topLevelInit;
        private readonly InitParameters initParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriroraApp"/> class.
        /// </summary>
        protected PriroraApp()
        {
            // These three objects are created once per instance and never replaced; derived
            // classes add elements to the top-level section and parameters to the shared set
            // through the protected getters.
            this.initTimer = new InitTimer();
            this.topLevelInit = new InitSection("TopLevelInitSection", false);
            this.initParameters = new InitParameters();
        }

        /// <summary>
        /// Trace source for logging.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PriroraApp.Initialisation", SourceLevels.Information);
        private DateTime initStartTime;

        /// <summary>
        /// Gets the initialisation stopwatch.
        /// </summary>
        protected InitTimer InitTimer
        {
            get { return this.initTimer; }
        }

        /// <summary>
        /// Gets the top level init.
        /// </summary>
        protected InitSection TopLevelInitSection
        {
            get { return this.topLevelInit; }
        }

        /// <summary>
        /// Gets the init parameters.
        /// </summary>
        protected InitParameters InitParameters
        {
            get { return this.initParameters; }
        }

        /// <summary>
        /// Set at the very start of PerformInit, before parameters and order are configured, so the
        /// start-up time reported by CompleteTrace covers the configuration steps as well.
        /// </summary>
        protected DateTime InitStartTime
        {
            get { return this.initStartTime; }
            private set { this.initStartTime = value; }
        }

        /// <summary>
        /// Performs the initialisation sequence.
        /// </summary>
        public void PerformInit()
        {
            this.InitStartTime = DateTime.Now;

            // Add some initialisation parameters
            this.ConfigureInitParameters();

            // Add the initialisation elements in the correct order
            this.ConfigureInitOrder();

            // With the ShowInitOrder parameter absent or false, the full init runs; only an
            // explicit true selects the show-only path. Both configure steps have already run, so
            // the printed order and parameters are the ones a real init would use.
            bool showOnly = false;
            if (this.InitParameters.TryGetParameter("PerformInit.ShowOnly", out showOnly) && showOnly)
            {
                // In show only mode we print the init order and parameters and don't perform init
                this.ShowInitOrder();
                this.ShowInitParams();

                // Sleep for a minute.
                Thread.Sleep(60000);
            }
            else
            {
                // Perform the initialisation
                this.TopLevelInitSection.PerformInit(this.InitParameters);
            }
        }

        /// <summary>
        /// Configures the initialisation order.
        /// </summary>
        protected virtual void ConfigureInitOrder()
        {
        }

        /// <summary>
        /// Configures the initialisation parameters.
        /// </summary>
        protected virtual void ConfigureInitParameters()
        {
        }

        /// <summary>
        /// Creates an initialisation element.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="impl">The implementation.</param>
        /// <returns>The initialisation element.</returns>
        protected InitElement CreateInitElement(string name, InitElementImpl impl)
        {
            // Every element shares the class-wide trace source and this instance's timer, so
            // ShowInitTimes reports all elements created here together.
            return new InitElement(s_trace, this.InitTimer, name, impl);
        }

        /// <summary>
        /// Creates an event signal/wait pair.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="initEventSignal">The init event signal.</param>
        /// <param name="initEventWait">The init event.</param>
        protected static void CreateInitEventSignalAndWaitPair(
            string eventName,
            out InitEventSignal initEventSignal,
            out InitEventWait initEventWait)
        {
            // The signal and wait halves come back as a pair under one event name, so one element
            // can signal and another can wait on the same event.
            InitEventSignalWait.CreateSignalAndWaitPair(s_trace, eventName, out initEventSignal, out initEventWait);
        }

        /// <summary>
        /// Adds the main thread to thread manager.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected void AddMainThreadToThreadManager(InitParameters parameters)
        {
            string mainThreadName;
            // Defaults to "Main" when the parameter is absent.
            if (!parameters.TryGetParameter("AddMainThreadToThreadManager.ThreadName", out mainThreadName))
            {
                mainThreadName = "Main";
            }

            // The thread is registered with a null name and then named directly; Thread.Name can
            // be set only once per thread, so a second call on the same thread throws.
            ThreadManager.Add((string)null);
            Thread.CurrentThread.Name = mainThreadName;
        }

        /// <summary>
        /// Completes trace.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected void CompleteTrace(InitParameters parameters)
        {
            s_trace.StatupComplete(this.InitStartTime);
        }

        /// <summary>
        /// Initialises the telnet and trace support.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected void InitTelnetAndSeverity(InitParameters parameters)
        {
            string telnetPrompt;
            // The prompt falls back to "PRIRORA", but port, console reading and the extra
            // identifier keep their type defaults (0, false, null) when absent, because the
            // TryGetParameter results are ignored.
            if (!parameters.TryGetParameter("InitTelnetAndSeverity.Prompt", out telnetPrompt))
            {
                telnetPrompt = "PRIRORA";
            }

            int telnetPort;
            parameters.TryGetParameter("InitTelnetAndSeverity.TelnetPort", out telnetPort);

            bool readFromConsole;
            parameters.TryGetParameter("InitTelnetAndSeverity.ReadFromConsole", out readFromConsole);

            string extraLogIdentifier;
            parameters.TryGetParameter("InitTelnetAndSeverity.ExtraLogIdentifier", out extraLogIdentifier);
            TelnetAndSeverityInit.InitTelnetAndSeverity(
                telnetPrompt,
                PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode,
                telnetPort,
                readFromConsole,
                extraLogIdentifier);
            // Records for later init elements that severity tracing is now up, so they can test
            // for this parameter.
            parameters.AddParameter("InitTelnetAndSeverity.SeverityInitialised", true);
        }

        /// <summary>
        /// Adds the initialisation commands.
        /// </summary>
        protected void AddInitialisationCommands()
        {
            // The commands run from the interpreter at any time after init, so they print the
            // current state of the section and parameters when called.
            var cmdLevel = new CmdLevel("Initialisation", "Init Diagnostics");
            cmdLevel.AddCmd(new Cmd("ShowInitOrder", "Prints out the initialisation order.", this.ShowInitOrder));
            cmdLevel.AddCmd(new Cmd("ShowInitParams", "Prints out the initialisation parameters.", this.ShowInitParams));
            cmdLevel.AddCmd(new Cmd("ShowInitTimes", "Show how long init took.", this.ShowInitTimes));
            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private void ShowInitOrder()
        {
            var s = new System.Text.StringBuilder();
            s.AppendLine("Init Order:");
            this.TopLevelInitSection.Print(s, string.Empty);
            Console.Write(s.ToString());
        }

        private void ShowInitParams()
        {
            var s = new System.Text.StringBuilder();
            s.AppendLine("Init Params:");
            this.InitParameters.Print(s);
            Console.Write(s.ToString());
        }

        private void ShowInitTimes()
        {
            this.InitTimer.Show();
        }
    }
}
