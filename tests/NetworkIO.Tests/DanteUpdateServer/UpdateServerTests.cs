using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.DanteUpdateServer
{
    /// <summary>
    /// The update server as the Updater composes it: 024's UpdateServerBootstrapper imports every
    /// IInitComponent from the program folder (025's assigner functions and version aggregator).
    /// The folder's shared parts are composed once per process, by the program's BootstrapComposition.
    /// </summary>
    [Collection("Console")]
    public class UpdateServerTests
    {
        /// <summary>Hands the test the program's shared Updater, as the update function imports it.</summary>
        [Export(typeof(IInitComponent))]
        [PartCreationPolicy(CreationPolicy.Shared)]
        public sealed class UpdaterProbe : IInitComponent
        {
            public static Updater Updater;

            [ImportingConstructor]
            public UpdaterProbe(Updater updater) { Updater = updater; }
        }

        private static readonly System.Lazy<bool> Composed = new System.Lazy<bool>(() =>
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
            BootstrapComposition.Run<IInitComponent>(new TraceSource("UpdateServerTests"));
            return true;
        });

        [Fact]
        public void DanteVersionsAndDanteUpdateAreRegisteredAndTheVersionsOfTheEmptyNetworkAreAnEmptyList()
        {
            Assert.True(Composed.Value);

            string functions = CmdInterpTests.Type("ASSigner LFuncs -n Dante\n");
            var list = new EventAssignerControl("VersionsList", AssignerRegularity.PerAutomatic, 24, 0);
            VersionListValueEventArgs shown = null;
            list.DisplayChanged += (sender, e) => shown = e as VersionListValueEventArgs ?? shown;
            AssignerTests.TheAssigner.AssignByName(list, "DanteVersions", AssignerRegularity.PerAssigner, 0, 0, AssignerFunctionLocation.Here);

            Assert.Contains("DanteVersions", functions);
            Assert.Contains("DanteUpdate", functions);
            Assert.NotNull(shown);
            Assert.Empty(shown.Versions);
        }

        [Fact]
        public void AnUpdateOfADeviceBrowsingDoesNotKnowStartsNoSession()
        {
            Assert.True(Composed.Value);
            var button = new EventAssignerControl("UpdateButton", AssignerRegularity.PerAutomatic, 25, 0);
            AssignerTests.TheAssigner.AssignByName(button, "DanteUpdate", AssignerRegularity.PerAssigner, 0, 0, AssignerFunctionLocation.Here);

            button.Send(new VersionListValueEventArgs(new VersionData("nobody", "1", "2", "", true, connector: 4711)));

            Assert.Null(UpdaterProbe.Updater.Session);
            Assert.False(UpdaterProbe.Updater.RunUpdate(new RunUpdateParams("nobody")));
            Assert.Null(UpdaterProbe.Updater.Session);
        }
    }
}
