using System;
using System.Globalization;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics.Platform;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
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
    /// The Updater's start (063 DialogService.OnStartup) in its own domain on the stand-in Dante network.
    /// </summary>
    /// <remarks>
    /// The test host's name and the Updater's product family name the files the Console tests store
    /// (CSGS, USGS, DanteDomains), so the Updater's start stays in their collection.
    /// </remarks>
    [Collection("Console")]
    public class UpdaterStartTests
    {
        /// <summary>
        /// DialogService's static constructor and OnStartup's non-visual calls in their order (DialogService
        /// derives from WPF's Application, which Mono lacks); StartCommandInterpreter is private, so its
        /// lines are written out.
        /// </summary>
        public sealed class UpdaterRunner : ProgramRunner
        {
            private VersionListValueEventArgs shown;

            protected override void Run()
            {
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

            /// <summary>
            /// Removes the user values stored under the Updater's family: DanteDomainsTests stores a DDM
            /// address there, and with one the start waits its 20 s for that DDM.
            /// </summary>
            public void ForgetStoredUserValues() =>
                System.IO.File.Delete(System.IO.Path.Combine(SystemFilePaths.ProductUserDataDir, PRIRORA.UtilsLib.ProcessUtil.ExecutableName + "UserStorage.cfg"));

            /// <summary>OnExit's first step: pending stored values are written now, and no later.</summary>
            public void Exit() => PRIRORA.UtilsLib.LifetimeManagement.InformShuttingDown(ShutdownSource.Standard);

            /// <summary>
            /// The versions shown by a list control assigned, as 023's DanteUpdater assigns its own, to
            /// "DanteVersions" PerAssigner 0 0 at the location LineContext gives; -1 if none is shown.
            /// </summary>
            public int VersionsShown()
            {
                var lineContext = (IProvidesFunctionsLocation)Activator.CreateInstance(
                    System.Reflection.Assembly.Load("NetworkIOUpdater").GetType("NetworkIOUpdater.LineContext", true), true);
                var versions = new FunctionId("DanteVersions", AssignerRegularity.PerAssigner, 0, 0);
                var list = new EventAssignerControl("VersionsList", AssignerRegularity.PerAssigner, 0, 0);
                list.DisplayChanged += (sender, e) => shown = e as VersionListValueEventArgs ?? shown;
                Assigner.TheAssigner.AssignById(list, versions, lineContext.GetFunctionsLocation(versions));
                return shown?.Versions.Count ?? -1;
            }
        }

        [Fact]
        public void TheStartComposesTheUpdatersLevelsShowsNoVersionsOnTheEmptyNetworkAndExitEndsTheInterpreter()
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
                Assert.Equal(0, runner.VersionsShown());

                ProgramDomain.Send(client, "exit");
                Assert.True(runner.InterpreterEnds(5000));
                runner.Exit();
            }
        }
    }
}
