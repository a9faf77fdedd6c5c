using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.UtilsLib;
using Xunit;
using Classification = PRIRORA.NetworkTypes.IODevice.Classification;

namespace NetworkIO.Tests.SolraLor
{
    /// <summary>
    /// The in-memory I/O network model as the programs start it: a local host provider is
    /// registered and the core components are initialised, once per process as in 062/063 (the
    /// logical devices singleton keeps the first domains manager).
    /// Shares the "Console" collection with the tests that set the product file structure.
    /// </summary>
    [Collection("Console")]
    public class CoreComponentsTests
    {
        private sealed class TestLocalHostProvider : IProvidesLocalHost
        {
            public Host LocalHost { get; } = new Host("Controller", new DeviceID("None"), new Classification("Network I/O Controller", false));

            public GroupingID HostGroupingId { get; } = new GroupingID();
        }

        private static readonly object sm_Lock = new object();
        private static bool sm_Registered;

        internal static NetManager Start()
        {
            lock (sm_Lock)
            {
                if (!SystemFilePaths.ProductFileStructureKnown)
                {
                    SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
                }
                if (!sm_Registered)
                {
                    Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new TestLocalHostProvider());
                    CoreComponentsImporter.Initialise();
                    sm_Registered = true;
                }
                return NetManager.Instance;
            }
        }

        private static Host RegisterHost(NetManager net, string name)
        {
            var host = new Host(name, new DeviceID(name), new Classification("SB 32.24", false));
            Assert.True(net.Domains.RegisterDomain(host));
            return host;
        }

        [Fact]
        public void DomainRegisteredThroughTheNetManagerResolvesByName()
        {
            var net = Start();

            var host = RegisterHost(net, "StageBoxA");

            var address = CoreComponentsImporter.DomainsManager.Resolve(new DomainName("StageBoxA"));
            Assert.Equal(host.Address, address);
            Assert.Equal("StageBoxA", CoreComponentsImporter.DomainsManager.Lookup(address).ToString());
        }

        [Fact]
        public void SnapshotNameIsNotAppliedToTheLocalHost()
        {
            Start();
            var table = CoreComponentsImporter.NetTableProvider.NetTable;
            var localHost = (Host)CoreComponentsImporter.DomainsManager.GetDomain(new Address(table.LocalId));
            string localName = localHost.Name;
            var snapshottedHost = new PRIRORA.SolraLor.Snapshotting.SnapshottedHost
            {
                Host = new Host("OldControllerName", localHost.DeviceID, localHost.Classification)
            };
            snapshottedHost.SetRegisteredHost(localHost);

            try
            {
                using (var updater = new global::SolraLor.RegisteredHostNameUpdater(snapshottedHost, table))
                {
                    updater.UpdateName();
                }

                Assert.Equal(localName, localHost.Name);
            }
            finally
            {
                localHost.Name = localName;
            }
        }

        [Fact]
        public void ConnectionIsFoundOnlyBetweenRegisteredHosts()
        {
            var net = Start();
            var a = RegisterHost(net, "StageBoxB");
            var b = RegisterHost(net, "StageBoxC");

            var id = new ConnectionID(new Terminal(a.Address.HostID, 1), new Terminal(b.Address.HostID, 1), SignalFlows.Tx);
            var toNowhere = new ConnectionID(new Terminal(a.Address.HostID, 2), new Terminal(new HostID(4000), 1), SignalFlows.Tx);

            var failed = net.Connections.Register(
                new Connection(id, new PRIRORA.SolraLor.Connections.Classification("Dante"), Signals.Audio),
                new Connection(toNowhere, new PRIRORA.SolraLor.Connections.Classification("Dante"), Signals.Audio));

            Assert.NotNull(net.Connections.GetConnection(id));
            Assert.Null(net.Connections.GetConnection(toNowhere));
            Assert.Single(failed);
        }

        [Fact]
        public void AllowedDevicesStayLockedWithoutALicenceProvider()
        {
            Start();

            var allowedDevices = CoreComponentsImporter.AllowedDevicesDatabase;

            Assert.False(allowedDevices.IsFeatureActive);
            Assert.False(LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(
                PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures.LicensedFeature.AllowedDevices));
        }
    }
}
