/*
 * Sends console output through a MultiWriter that also feeds the severity logging system, and runs
 * a telnet server that mirrors that output and can supply console input. InitTelnetAndSeverity
 * must be called first. It sets the shared static state (writer, port and always-enabled flag),
 * installs the console reader, starts watching the config directory, evaluates the telnet state
 * once and attaches the command interpreter. After that, UpdateTelnetState turns telnet on or off
 * whenever the config file is created, deleted or renamed, or whenever SetTelnetEnabled changes
 * the property value. Telnet is on when the always-enabled flag, the config file rule or the
 * property says so.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;

namespace PRIRORA.TalbeVik.Initialisation {
    using CmdInterp;

    using Severity;

    using Telnet;

    using TermMan;

    using UtilsLib;

    public static class TelnetAndSeverityInit
    {
        /// <summary>Telnet port for FrontPanel</summary>
        public const int FrontPanelTelnetPort = 23;

        /// <summary>Telnet port for Control Room</summary>
        public const int ControlRoomCoreTelnetPort = 2323;

        /// <summary>Telnet port for Overview</summary>
        public const int OverviewTelnetPort = 2323;

        /// <summary>Telnet port for AudioServer</summary>
        public const int AudioServerTelnetPort = 2324;

        /// <summary>Telnet port for MetersDisplay</summary>
        public const int MetersDisplayPort = 2326;

        /// <summary>Telnet port for MeterDataManager</summary>
        public const int MeterDataManagerPort = 2327;

        /// <summary>Telnet port for ControlSurface</summary>
        public const int ControlSurfacePort = 2328;

        /// <summary>Telnet port for SmallScreen</summary>
        public const int SmallScreenPort = 2329;

        /// <summary>Telnet port for Sss</summary>
        public const int SssPort = 2330;

        /// <summary>Telnet port for TestHarness</summary>
        public const int TestHarnessPort = 2331;

        /// <summary>Telnet port for MeterBridge</summary>
        public const int MeterBridgePort = 2332;

        /// <summary>Telnet port for HelpBrowser</summary>
        public const int HelpBrowserPort = 2333;

        /// <summary>Telnet port for LiveTabletBridge</summary>
        public const int LiveTabletBridgePort = 2334;

        /// <summary>Telnet port for SyslogServer</summary>
        public const int SyslogServerPort = 2335;

        /// <summary>Telnet port for MeterBridge</summary>
        public const int MeterBridgePort2 = 2336;

        /// <summary>Telnet port for MeterBridge</summary>
        public const int MeterBridgePort3 = 2337;

        /// <summary>Telnet port for MeterBridge</summary>
        public const int MeterBridgePort4 = 2338;

        /// <summary>Telnet port for MeterBridge</summary>
        public const int MeterBridgePort5 = 2339;

        /// <summary>Telnet port for MeterBridge</summary>
        public const int MeterBridgeControllerPort = 2440;

        /// <summary>Telnet port for GroupSnoop</summary>
        public const int GroupSnoopPort = 2441;

        /// <summary>Telnet port for TinyScreen</summary>
        public const int TinyScreenPort = 2442;

        /// <summary>Telnet port for Automation Menu</summary>
        public const int AutomationMenuPort = 2443;

        /// <summary>Telnet port for Effects Menu</summary>
        public const int EffectsMenuPort = 2444;

        /// <summary>Telnet port for Channel View 1</summary>
        public const int ChannelViewPort1 = 2445;

        /// <summary>Telnet port for Channel View 2</summary>
        public const int ChannelViewPort2 = 2446;

        /// <summary>Telnet port for Setup Menu</summary>
        public const int SetupMenuPort = 2447;

        /// <summary>Telnet port for DscopeManager</summary>
        public const int DscopeManagerPort = 2448;

        /// <summary>Telnet port for AppManager</summary>
        public const int AppManagerPort = 2449;

        /// <summary>Telnet port for NetworkIoUpdater</summary>
        public const int NetworkIoUpdaterPort = 2450;

        /// <summary>Telnet port for NetworkIoController</summary>
        public const int NetworkIoControllerPort = 2451;

        /// <summary>
        /// ts is assigned in InitializeConsoleAndSeverity, so UpdateTelnetState and the enable and
        /// disable helpers, which all trace through it, need InitTelnetAndSeverity to have run
        /// first.
        /// </summary>
        private static SeverityTraceSource ts;

        /// <summary>
        /// This writer and reader last for the whole process. The writer is added to and removed
        /// from the console MultiWriter as telnet toggles, and the reader is handed to
        /// TelnetListener while telnet is enabled.
        /// </summary>
        static readonly Telnet.TelnetWriter TelnetWriter = new Telnet.TelnetWriter();
        static readonly WriteableReader TelnetReader = new WriteableReader();
        private static MultiWriter console;
        /// <summary>
        /// Null means no port was given. In that case Console.In is left unchanged, and
        /// EnableTelnet only logs a warning.
        /// </summary>
        private static int? telnetPort;
        private static bool telnetAlwaysEnabled;
        private static readonly FileSystemWatcher Watcher = new FileSystemWatcher();
        /// <summary>
        /// Serialises UpdateTelnetState, which is reached both from callers and from
        /// FileSystemWatcher event handlers.
        /// </summary>
        private static readonly object LockObject = new object();
        /// <summary>
        /// Records whether the server is running, so UpdateTelnetState calls EnableTelnet or
        /// DisableTelnet only when the wanted state differs.
        /// </summary>
        private static bool telnetEnabled;
        /// <summary>
        /// Null until SetTelnetEnabled is first called. Null counts as not enabling telnet and is
        /// logged as "unknown".
        /// </summary>
        private static bool? telnetEnabledFromProperty;

        private static bool ApplicationIsEmbedded {
            get { return TalbeVik.ProcessUtil.HardwarePlatform.IsEmbedded(); }
        }

        private static string TelnetFileSettingAsString {
            // The file's meaning depends on the platform: on embedded hardware its presence
            // disables telnet, and elsewhere its presence enables it.
            get { return ApplicationIsEmbedded ? "DisableTelnet.cfg" : "EnableTelnet.cfg"; }
        }

        private static string TelnetConfigFile {
            get { return Path.Combine(SystemFilePaths.ConfigFileDir, TelnetFileSettingAsString); }
        }

        private static bool TelnetConfigFileExists {
            get { return File.Exists(TelnetConfigFile); }
        }

        public static bool TelnetEnabledFromFile {
            // Example: on an embedded platform with no DisableTelnet.cfg this is true, and on a
            // non-embedded platform with no EnableTelnet.cfg it is false.
            get { return ApplicationIsEmbedded ? !TelnetConfigFileExists : TelnetConfigFileExists; }
        }

        public static void SetTelnetEnabled(bool enabled) {
            // A bool? compared with a bool differs while it is null, so the first call always
            // triggers an update. Later calls with an unchanged value do nothing.
            if (telnetEnabledFromProperty != enabled) {
                telnetEnabledFromProperty = enabled;
                UpdateTelnetState("TelnetEnabled changed");
            }
        }

        public static void WaitForOutputToComplete(int timeoutMs) {
            if (console != null) {
                // Waits up to timeoutMs for the MultiWriter's pending output, and does nothing if
                // console has not been set by initialisation.
                console.WaitForOutputToBeWritten(timeoutMs);
            }
        }

        public static void InitTelnetAndSeverity(
            string prompt,
            bool telnetAlwaysEnabled = false,
            int? port = null,
            bool readFromConsole = false,
            string extraLogIdentifier = null) {
            // Runs first because every later step writes through console or traces through ts.
            console = InitializeConsoleAndSeverity("Console Output to Console & Severity", extraLogIdentifier);
            telnetPort = port;
            TelnetAndSeverityInit.telnetAlwaysEnabled = telnetAlwaysEnabled;

            // Runs after telnetPort is stored, because Console.In is replaced only when a port is
            // set.
            SetUpConsoleToOptionallyReadFromMultiReader(readFromConsole);

            SetUpTelnetProperty();

            // Evaluates the file, the flag and the property once at start-up. The watcher set up
            // above reports only later changes.
            UpdateTelnetState("InitTelnetAndSeverity called");

            SetUpInterp(prompt);
        }

        private static MultiWriter InitializeConsoleAndSeverity(string prefix, string extraLogIdentifier) {
            Singleton<SeveritySetter>.Instance.EarlyInit(
                SystemFilePaths.BaseLogFileDir,
                SystemFilePaths.CurrentLogFileDir,
                extraLogIdentifier);

            // The MultiWriter wraps the current Console.Out, so output still reaches the original
            // console after Console.SetOut replaces it.
            var multiWriter = new MultiWriter(prefix, Console.Out);

            Console.SetOut(multiWriter);

            // EarlyInit ran before the writer existed and received only the log directories.
            // LateInit receives the writer once it is installed as Console.Out.
            Singleton<SeveritySetter>.Instance.LateInit(multiWriter);

            ts = new SeverityTraceSource("TelnetAndSeverityInit", SourceLevels.Information);
            MultiWriter.SetTraceSource(new SeverityTraceSource("MultiWriter"));
            MultiReader.SetTraceSource(new SeverityTraceSource("MultiReader"));

            return multiWriter;
        }

        private static void SetUpConsoleToOptionallyReadFromMultiReader(bool readFromConsole) {
            if (telnetPort != null) {
                // With readFromConsole, a MultiReader merges local console input with telnet
                // input. Otherwise telnet becomes the only input source.
                if (readFromConsole) {
                    //
                    // Read input from Console and telnet

                    Console.SetIn(new MultiReader(Console.In, TelnetReader));
                }
                else {
                    //
                    // Read input from telnet

                    Console.SetIn(TelnetReader);
                }
            }
        }

        private static void SetUpTelnetProperty() {
            // FileSystemWatcher.Path rejects a directory that does not exist, so the directory is
            // created first.
            if (!Directory.Exists(SystemFilePaths.ConfigFileDir)) {
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            }

            Watcher.Path = SystemFilePaths.ConfigFileDir;
            Watcher.Filter = TelnetFileSettingAsString;
            // Only file-name changes are watched, because only whether the file exists decides the
            // telnet state, not what it contains.
            Watcher.NotifyFilter = NotifyFilters.FileName;
            Watcher.Created
                += (sender, e) => UpdateTelnetState("telnet config file created");
            Watcher.Deleted
                += (sender, e) => UpdateTelnetState("telnet config file deleted");
            Watcher.Renamed
                += (sender, e) => UpdateTelnetState("telnet config file renamed");
            Watcher.EnableRaisingEvents = true;
        }

        private static void EnableTelnet() {
            if (telnetPort != null) {
                ts.TraceInformation("Enabling telnet server");
                // start listening on console port for telnet connections
                // and start the telnet server
                new TelnetListener(telnetPort.Value);
                // Console output is mirrored to telnet clients by adding TelnetWriter to the
                // MultiWriter, and DisableTelnet removes it again.
                console.AddWriter(TelnetWriter);
                TelnetListener.SetReader(TelnetReader);
                // Set only on this branch. Without a port, telnetEnabled stays false, so every
                // later update that wants telnet on calls EnableTelnet again and logs the warning
                // again.
                telnetEnabled = true;
            }
            else {
                ts.TraceEvent(TraceEventType.Warning, 0, "Cannot start telnet: no port specified");
            }
        }

        private static void DisableTelnet() {
            if (telnetPort != null) {
                ts.TraceInformation("disabling telnet server and disconnecting clients");
                // Teardown undoes EnableTelnet: it detaches the reader, stops the server, drops
                // clients and removes the writer.
                TelnetListener.SetReader(null);
                // stop listening on console port for telnet connections
                // and stop the telnet server
                TelnetListener.StopServer();
                TelnetListener.RemoveAllClients();
                console.RemoveWriter(TelnetWriter);
            }

            // Cleared even when there is no port, so after this call telnetEnabled matches the
            // wanted state of false.
            telnetEnabled = false;
        }

        private static void SetUpInterp(string prompt) {
            Singleton<Interp>.Instance.SetWriter(console);
            Singleton<Interp>.Instance.RootPrompt = prompt;
            // Registers the interpreter's trace with SeveritySetter, so its logging follows the
            // same severity settings as the rest.
            Singleton<SeveritySetter>.Instance.Add(Singleton<Interp>.Instance.Trace);
        }

        private static string GetString(bool enabled) {
            return enabled ? "enabled" : "disabled";
        }

        private static void UpdateTelnetState(string reason) {
            lock (LockObject) {
                // check telnet state
                var telnetFromFile = TelnetEnabledFromFile;
                // && binds tighter than ||, so this reads as always-enabled OR file OR (property
                // set AND true). Example: with the flag off, the file rule false and the property
                // false, the result is false. SetTelnetEnabled(true) then makes it true.
                var telnetShouldBeEnabled = telnetAlwaysEnabled || telnetFromFile
                                                                || telnetEnabledFromProperty != null
                                                                && telnetEnabledFromProperty.Value;
                ts.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "update telnet state ({0}): {1} (always enabled: {2}) (from file: {3}) (from property: {4})",
                    reason,
                    GetString(telnetShouldBeEnabled),
                    GetString(telnetAlwaysEnabled),
                    GetString(telnetFromFile),
                    telnetEnabledFromProperty != null ? GetString(telnetEnabledFromProperty.Value) : "unknown");

                // enable/disable telnet server as appropriate
                if (telnetEnabled != telnetShouldBeEnabled) {
                    if (telnetShouldBeEnabled) {
                        EnableTelnet();
                    }
                    else {
                        DisableTelnet();
                    }
                }
            }
        }
    }
}
