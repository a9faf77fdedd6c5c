using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Labelling;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;
using Xunit;
using Classification = PRIRORA.NetworkTypes.IODevice.Classification;

namespace NetworkIO.Tests.SolraLor
{
    /// <summary>
    /// The Logicals, Permission, Tagging, SNAPshot and LABels levels composed by MEF from the 051
    /// assembly (SolraLorCommandsTests.Start), hung under SOLRALOR and run on typed input.
    /// </summary>
    [Collection("Console")]
    public class SolraLorCommandLevelsTests
    {
        /// <summary>A domain validator that fails one named host.</summary>
        private sealed class RejectsHost : PRIRORA.SolraLor.Validation.ISnapshotDomainValidator
        {
            public bool TryValidateDomain(Domain domain)
            {
                return domain.Name != "InvalidBox";
            }
        }

        private static readonly object sm_Lock = new object();
        private static NetManager sm_Net;

        private static NetManager Start()
        {
            lock (sm_Lock)
            {
                if (sm_Net == null)
                {
                    var net = SolraLorCommandsTests.Start();
                    Singleton<Interp>.Instance.FindOrAddLevel("SOLRALOR", "Commands related to SolraLor.")
                        .AddCmd(new LabellingCommands().Cmd);
                    sm_Net = net;
                }
                return sm_Net;
            }
        }

        private static string Type(string input)
        {
            return CmdInterpTests.Type(input);
        }

        private static Host RegisterHost(NetManager net, string name)
        {
            var host = new Host(name, new DeviceID(name), new Classification("SB 32.24", false));
            Assert.True(net.Domains.RegisterDomain(host));
            return host;
        }

        /// <summary>
        /// A logical device built from two channel domains of a browsed device, named as Domain -r
        /// lists them. The device is an A16.D16 placed on the stand-in network, which the
        /// environment browses and builds.
        /// </summary>
        [Fact]
        public void LogicalDeviceIsBuiltFromABrowsedDevicesChannelsListedAndDestroyed()
        {
            Start();
            Assert.True(NetworkIO.Tests.MixedFormatStageBox.MixedFormatStageBoxDriverTests.Composed.Value);
            Assert.NotNull(NetworkIO.Tests.TempestDanteIODevice.DanteDeviceIOEnvironmentTests.Composed.Value);
            // An A16.D16 placed on the network, browsed and built by the environment.
            var placed = StandInNetwork.PlaceDevice("logibox", PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes,
                System.Text.Encoding.ASCII.GetBytes("PRIRORA\0"), new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, 0x99 });
            var driver = NetworkIO.Tests.TempestDanteIODevice.DanteDeviceIOEnvironmentTests.BrowsedDriver("logibox");
            // Integrated a little before its channels are built.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => driver.DanteDeviceIO.Any(), 5000));
            try
            {
                string output = Type("SOLRALOR Logicals LIST\nSOLRALOR Domain logibox -r 2\nSOLRALOR Domain logibox.Analogue.Input.2\n" +
                    "SOLRALOR Logicals BUILD Mix NoSuchDomain\nSOLRALOR Logicals BUILD Mix logibox.Analogue.Input.1,logibox.Analogue.Input.2\n");
                Assert.Contains("No logical devices found.", output);
                Assert.Contains("logibox.Analogue.Input.2", output);
                Assert.False(output.Contains("Unable to resolve"), output);
                Assert.Contains("No suitable domains resolved from NoSuchDomain.", output);
                Assert.Contains("Registered new logical device Mix.", output);

                Assert.Contains("Mix", Type("SOLRALOR Logicals LIST\n"));

                output = Type("SOLRALOR Logicals DESTROY Mix\nSOLRALOR Logicals DESTROY Mix\nSOLRALOR Logicals LIST\n");
                Assert.Contains("Destroyed logical device Mix.", output);
                Assert.Contains("Failed to find logical device with name Mix.", output);
                Assert.Contains("No logical devices found.", output);
            }
            finally
            {
                StandInNetwork.RemoveDevice(placed);
                NetworkIO.Tests.TempestDanteIODevice.DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }

        [Fact]
        public void PermissionIsAddedShownAndRemoved()
        {
            var net = Start();
            RegisterHost(net, "PermClient");
            RegisterHost(net, "PermTarget");

            string output = Type(
                "SOLRALOR Permission ADD PermClient PermTarget overriding owner controller\n" +
                "SOLRALOR Permission ADD PermClient PermTarget sideways owner\n" +
                "SOLRALOR Permission ADD NoSuchClient PermTarget overriding owner\n" +
                "SOLRALOR Permission SHOW -a PermClient\n" +
                "SOLRALOR Permission SHOW -t NoSuchTarget\n" +
                "SOLRALOR Permission REMove PermClient PermTarget\n");

            Assert.Contains("Registered permission OK", output);
            Assert.Contains("Invalid priority", output);
            Assert.Contains("Unable to resolve domain 'NoSuchClient'", output);
            Assert.Contains("'PermClient' is overriding controller owner of 'PermTarget'", output);
            Assert.Contains("Unable to resolve domain 'NoSuchTarget'", output);
            Assert.Contains("Removed permission OK", output);
            Assert.Empty(net.Permissions.Permissions.ApplyingTo(net.Domains.Resolve("PermClient")));
        }

        [Fact]
        public void TagIsCreatedListedAppliedAndDeleted()
        {
            var net = Start();
            RegisterHost(net, "TagBox");

            string output = Type(
                "SOLRALOR Tagging CREATE Stage\n" +
                "SOLRALOR Tagging LIST\n" +
                "SOLRALOR Tagging TAG Nonesuch TagBox\n" +
                "SOLRALOR Tagging TAG Stage TagBox\n" +
                "SOLRALOR Tagging DELETE Stage\n");

            Assert.Matches(@"Global tag \[-?\d+\]Stage", output);
            Assert.Contains("No known global tags specified in Nonesuch.", output);
            Assert.Contains("Added tags to TagBox", output);
            Assert.Null(net.GlobalTagsRegistry.GetTag("Stage"));
        }

        [Fact]
        public void ATagCreatedWithASpaceInItsNameIsDeleted()
        {
            var net = Start();

            string output = Type(
                "SOLRALOR Tagging CREATE \"Front Stage\"\n" +
                "SOLRALOR Tagging DELETE \"Front Stage\"\n");

            Assert.Contains("Removed Front Stage.", output);
            Assert.Null(net.GlobalTagsRegistry.GetTag("Front Stage"));
        }

        [Fact]
        public void LabelsAndAssociationsAreAddedShownAndRemoved()
        {
            Start();
            PRIRORA.SolraLor.Labelling.LabellingManager.Instance.TryRegisterLabellingSystem(PRIRORA.SolraLor.Labelling.LabellingSystemId.TestSystem);

            string output = Type(
                "SOLRALOR LABels AddLabel TestSystem 7 Drums\n" +
                "SOLRALOR LABels ShowAllLabels\n" +
                "SOLRALOR LABels RemoveLabel TestSystem 7\n" +
                "SOLRALOR LABels RemoveLabel TestSystem 7\n" +
                "SOLRALOR LABels RemoveLabel Unknown 7\n" +
                "SOLRALOR LABels AddLabelAssociation TestSystem 40.1.2 9\n" +
                "SOLRALOR LABels UpdateLabelAssociation TestSystem 40.1.2 11\n" +
                "SOLRALOR LABels ShowAllLabelAssociations\n" +
                "SOLRALOR LABels RemoveLabelAssociation TestSystem 40.1.2\n" +
                "SOLRALOR LABels RemoveLabelAssociation TestSystem 40.1.2\n" +
                "SOLRALOR LABels AddTestData TestSystem 2\n" +
                "SOLRALOR LABels ShowAllLabels\n");

            Assert.Contains("Label Id, Name: '7', 'Drums'", output);
            Assert.Contains("Unable to remove label 7, probably does not exist.", output);
            Assert.Contains("Unknown is not a valid LabelsDatabaseSystem.", output);
            Assert.Contains("Label Id: '11', SolraLor Address: '40.1.2'", output);
            Assert.Contains("likely doesn't exist.", output);
            Assert.Contains("Label Id, Name: '2', 'Label 2'", output);
        }

        [Fact]
        public void ValidateSnapshotPrintsTheValidatorsVerdict()
        {
            var net = Start();
            CoreComponentsImporter.SnapshotValidator.RegisterDomainValidator(new RejectsHost());
            Assert.Contains("Validation completed successfully.", Type("SOLRALOR SNAPshot ValidateSnapshot\n"));

            var host = RegisterHost(net, "InvalidBox");
            try
            {
                Assert.Contains("Errors were found in the SolraLor snapshot.", Type("SOLRALOR SNAPshot ValidateSnapshot\n"));
            }
            finally
            {
                net.Domains.Deregister(host.Address);
            }
        }

        [Fact]
        public void SnapshotFileSavesAndLoadsTheModelBack()
        {
            var net = Start();
            var a = RegisterHost(net, "SnapA");
            var b = RegisterHost(net, "SnapB");
            var id = new ConnectionID(new Terminal(a.Address.HostID, 1), new Terminal(b.Address.HostID, 1), SignalFlows.Tx);
            Assert.Empty(net.Connections.Register(new Connection(id, new PRIRORA.SolraLor.Connections.Classification("Dante"), Signals.Audio)));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

            try
            {
                string output = Type(
                    "SOLRALOR Tagging CREATE SnapTag\n" +
                    "SOLRALOR Tagging TAG SnapTag SnapA\n" +
                    "SOLRALOR SNAPshot FILE s " + path + "\n" +
                    "SOLRALOR SNAPshot ClearPhysicalDevices -a\n" +
                    "SOLRALOR Tagging DELETE SnapTag\n");
                Assert.Contains("to " + path, output);
                Assert.True(net.Domains.Resolve("SnapA").IsFullyMasked);
                Assert.Null(net.Connections.GetConnection(id));

                output = Type("SOLRALOR SNAPshot FILE l " + path + "\n");

                Assert.Contains("Loaded snapshot from '" + path + "'", output);
                Assert.False(net.Domains.Resolve("SnapB").IsFullyMasked);
                Assert.NotNull(net.GlobalTagsRegistry.GetTag("SnapTag"));
                Assert.NotNull(net.Connections.GetConnection(id));

                output = Type("SOLRALOR SNAPshot FILE l " + path + ".missing\n");
                Assert.Contains("Failed to load snapshot from '" + path + ".missing'", output);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Two saved hosts of one class, found again neither by device ID nor by name, with one host
        /// of that class registered when the snapshot is loaded: only one of them takes that host.
        /// </summary>
        [Fact]
        public void SnapshotLoadGivesOneRegisteredHostToOneSavedHostOfItsClass()
        {
            var net = Start();
            var twinClass = new Classification("Twin 8.8", false);
            Assert.True(net.Domains.RegisterDomain(new Host("TwinA", new DeviceID("TwinA"), twinClass)));
            Assert.True(net.Domains.RegisterDomain(new Host("TwinB", new DeviceID("TwinB"), twinClass)));
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

            try
            {
                Type("SOLRALOR SNAPshot FILE s " + path + "\nSOLRALOR SNAPshot ClearPhysicalDevices -a\n");
                Assert.True(net.Domains.RegisterDomain(new Host("TwinNew", new DeviceID("TwinNew"), twinClass)));

                string output = Type("SOLRALOR SNAPshot FILE l " + path + "\nSOLRALOR Domain TwinA\nSOLRALOR Domain TwinB\n");

                Assert.False(output.Contains("Unable to resolve"), output);
                Assert.NotEqual(net.Domains.Resolve("TwinA"), net.Domains.Resolve("TwinB"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
