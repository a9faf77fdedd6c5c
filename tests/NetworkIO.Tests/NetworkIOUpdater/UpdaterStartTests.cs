using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;
using PRIRORA.UtilsLib.Platform.Composition;
using NetworkIO.Tests.Programs;
using Xunit;

namespace NetworkIO.Tests.NetworkIOUpdater
{
    /// <summary>
    /// The Updater's start (063 App.OnStartup) in its own domain on the stand-in Dante network.
    /// </summary>
    /// <remarks>
    /// The test host's name and the Updater's product family name the files the Console tests store
    /// (CSGS, USGS, DanteDomains), so the Updater's start stays in their collection.
    /// </remarks>
    [Collection("Console")]
    public class UpdaterStartTests
    {
        /// <summary>
        /// App's static constructor and OnStartup's non-visual calls in their order (App
        /// derives from WPF's Application, which Mono lacks); StartCommandInterpreter is private, so its
        /// lines are written out. An A16.D16 and an SB 32.24 are on the stand-in network before it.
        /// </summary>
        public sealed class UpdaterRunner : ProgramRunner, IHandlesProgress
        {
            private readonly Dictionary<string, StandInDevice> placed = new Dictionary<string, StandInDevice>();
            private VersionListValueEventArgs shown;
            private DoUpdateAssignerControl update;

            /// <summary>
            /// Places a device as the maker's devices browse (manufacturer text PRIRORA), reporting a contract
            /// version its update plug-in's handler names among those it supports.
            /// </summary>
            private void Place(string name, byte model, int contractMajor)
            {
                byte[] vendor = PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes;
                placed[name] = StandInNetwork.PlaceDevice(name, vendor, System.Text.Encoding.ASCII.GetBytes("PRIRORA\0"), new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, model });
                placed[name].ContractVersion = new Version(contractMajor, 0);
            }

            protected override void Run()
            {
                Place("a16d16-one", 0x99, 2);
                Place("sb3224-two", 0x98, 3);
                PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                    new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new SeverityTraceSource("PcCryptography")));
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                ThreadManager.Add((string)null);
                Thread.CurrentThread.Name = "Main?";
                PRIRORA.UtilsLib.LifetimeManagement.InformBeginInit();
                TelnetAndSeverityInit.InitTelnetAndSeverity("NetworkIOUpdater", PRIRORA.UtilsLib.ProcessUtil.IsInDevelopmentMode, 2450);
                LogFileArchiver.Init();
                LogFileArchiver.ArchiveLogs();
                Singleton<NetworkAdapters>.Instance.DetectAdapters(DetectionScope.Rtp, false, null);
                ListThreads.AddCommands();
                Singleton<Interp>.Instance.AddExitCommand();
                var cmdThread = new Thread(() =>
                {
                    ThreadManager.Add((string)null);
                    Singleton<Interp>.Instance.CmdInterpLoop(Environment.GetCommandLineArgs(), "-B");
                }) { Name = "Command Interpreter", IsBackground = true };
                ThreadManager.Add(cmdThread);
                cmdThread.Start();
                Activator.CreateInstance(System.Reflection.Assembly.Load("NetworkIOUpdater").GetType("NetworkIOUpdater.UpdaterAssigner", true));
                ConsoleStorageGenericStorage.LoadValuesFromFile();
                UserStorageGenericStorage.LoadValuesFromFile();
                Call("NetworkIOUpdater", "NetworkIOUpdater.CoreComponentsSetup", "Initialise");
                var trace = new SeverityTraceSource("NetworkIOUpdater.App");
                BootstrapComposition.Run<IServerEarlyBootstrapComponent>(trace);
                BootstrapComposition.Run<IServerBootstrapComponent>(trace);
            }

            /// <summary>OnExit's first step: pending stored values are written now, and no later.</summary>
            public void Exit() => PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.Standard);

            /// <summary>
            /// As 023's DanteUpdater assigns its controls at the locations LineContext gives: a list control to
            /// "DanteVersions" PerAssigner 0 0, and its DoUpdateAssignerControl to "DanteUpdate" PerAssigner 0 0.
            /// </summary>
            public void AssignControls()
            {
                var lineContext = (IProvidesFunctionsLocation)Activator.CreateInstance(
                    System.Reflection.Assembly.Load("NetworkIOUpdater").GetType("NetworkIOUpdater.LineContext", true), true);
                var versions = new FunctionId("DanteVersions", AssignerRegularity.PerAssigner, 0, 0);
                var list = new EventAssignerControl("VersionsList", AssignerRegularity.PerAssigner, 0, 0);
                list.DisplayChanged += (sender, e) => shown = e as VersionListValueEventArgs ?? shown;
                Assigner.TheAssigner.AssignById(list, versions, lineContext.GetFunctionsLocation(versions));
                var updateId = new FunctionId("DanteUpdate", AssignerRegularity.PerAssigner, 0, 0);
                update = new DoUpdateAssignerControl("DoUpdate", 0, this);
                Assigner.TheAssigner.AssignById(update, updateId, lineContext.GetFunctionsLocation(updateId));
            }

            /// <summary>The rows the list shows ("name current -> required"), or null if none is shown.</summary>
            public string[] Rows() => shown?.Versions.Select(row => $"{row.Name} {row.CurrentVersion} -> {row.RequiredVersion}").ToArray();

            /// <summary>Sends the device's row to DanteUpdate as DanteUpdater.DoUpdate sends it: its connector only.</summary>
            public void Update(string name)
            {
                int connector = shown.Versions.First(row => row.Name == name).Connector;
                update.Send(new VersionListValueEventArgs(new VersionData(string.Empty, string.Empty, string.Empty, string.Empty, true, "Update", (ushort)connector, 0, 0)));
            }

            /// <summary>Whether the device has been told programming is done and its protection is off again.</summary>
            public bool ProgrammingDone(string name) => placed[name].ProgrammingDone && !placed[name].IsProtected;

            /// <summary>The update's last progress message, as DanteUpdater's progress handler is shown it.</summary>
            public string Progress { get; private set; }

            void IHandlesProgress.HandleProgress(ProgressPopupValueEventArgs progressArgs) => Progress = progressArgs.Message;
        }

        /// <summary>
        /// From the Updater's own start: its levels answer, the versions list shows the placed devices of two
        /// families whose plug-ins it composes, and a row sent to DanteUpdate, with that family's firmware and
        /// Config.xml in its plug-in folder, updates the device to programming done; EXIT ends the interpreter.
        /// </summary>
        [Fact]
        public void TheUpdaterListsThePlacedDevicesVersionsAndUpdatesOneFromItsRow()
        {
            string[] firmware = NetworkIO.Tests.DanteUpdateServer.ProgrammingSessionTests.PlaceFirmware("SB_32_24_Firmware");
            try
            {
                var runner = ProgramDomain.Create<UpdaterRunner>("NetworkIOUpdater", "063_NetworkIOUpdater");
                runner.ForgetStoredUserValues();
                string failure = runner.Start();
                Assert.True(failure == null, failure + runner.Output);

                using (var client = ProgramDomain.Connect(2450))
                {
                    string help = ProgramDomain.Type(client, "?", "SOLRALOR");
                    Assert.Contains("NetworkIOUpdater>", help);
                    foreach (string level in new[] { "ASSigner", "THReads", "Network", "DanteDomains", "SOLRALOR" })
                        Assert.Contains(level, help);
                    Assert.Contains("PrintDdmNameOrIpAddress", ProgramDomain.Type(client, "DanteDomains ?", "PrintDdmNameOrIpAddress"));

                    runner.AssignControls();
                    // Each row shows the version the device answers (the stand-in echoes the version request's code, 3);
                    // the SB 32.24's the Config.xml's 7 as the one required.
                    string[] rows = null;
                    Assert.True(SpinWait.SpinUntil(() => (rows = runner.Rows())?.Count(row => row.StartsWith("a16d16-one 3 ") || row == "sb3224-two 3 -> 7") == 2, 20000),
                        string.Join("; ", rows ?? new string[0]));
                    runner.Update("sb3224-two");
                    Assert.True(SpinWait.SpinUntil(() => runner.ProgrammingDone("sb3224-two"), 30000), runner.Progress);

                    ProgramDomain.Send(client, "exit");
                    Assert.True(runner.InterpreterEnds(5000));
                    runner.Exit();
                }
            }
            finally
            {
                System.IO.Directory.Delete(firmware[0], true);
                System.IO.File.Delete(firmware[1]);
            }
        }
    }
}
