using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODevice
{
    /// <summary>
    /// The I/O device environment as the controller creates it: 082's DanteBootstrapComponent imports
    /// it through MEF and starts it on the stand-in Dante network, which hands the process's ConMon
    /// client on to its metering server, the keep-alive command and the browse handling.
    /// </summary>
    [Collection("Console")]
    public class DanteDeviceIOEnvironmentTests
    {
        /// <summary>The controller's configuration (062's ControllerEnvironmentConfiguration): metering on, heavyweight, no SDP browsing.</summary>
        private sealed class ControllerConfiguration : ISpecifiesEnvironmentConfiguration
        {
            public bool MeteringIsEnabled => true;
            public bool HeavyweightController => true;
            public bool BrowseForSdps => false;
        }

        /// <summary>The program's device environment (062's DeviceEnvironment): the NetManager among its services.</summary>
        private sealed class DeviceEnvironment : IEnvironment
        {
            public Container Services { get; } = new Container();
        }

        internal static bool MeteringStartedWithTheEnvironment;

        /// <summary>Takes a built device out of the process through 084's purger, as DANTE IODevice Purge does.</summary>
        internal static void Purge(DanteDeviceDriver driver) =>
            Composed.Value.GetExportedValue<PRIRORA.TempestDante.IODevice.Destruction.Purger>().PurgeDevice(driver);

        /// <summary>
        /// The driver the environment's browse builds for a device placed on the network, once
        /// integrated and its ConMon device hosted (a little after).
        /// </summary>
        internal static DanteDeviceDriver BrowsedDriver(string name)
        {
            DanteDeviceDriver driver = null;
            Assert.True(SpinWait.SpinUntil(() => (driver = DeviceDriverLookup.Instance.GetDeviceDrivers(name, false).FirstOrDefault())?.IsIntegrated == true
                && driver.ConMonDeviceHost?.ConMonDevice != null, 10000), name + " browsed");
            return driver;
        }

        /// <summary>
        /// Once per process (the environment refuses a second construction and registers itself as
        /// the process's ConMon client provider): 082's bootstrap component and 084's parts other
        /// than its bootstrap components (those the program's server bootstrap registers once).
        /// </summary>
        internal static readonly Lazy<CompositionContainer> Composed = new Lazy<CompositionContainer>(() =>
        {
            EnvironmentConfigurationSpecifier.Instance.RegisterSpecifier(new ControllerConfiguration());
            var environment = new DeviceEnvironment();
            environment.Services.Register(NetworkIO.Tests.SolraLor.SolraLorCommandsTests.Start());

            var bootstrap = typeof(TempestDanteEnvironment).Assembly.GetType("TempestDante.DanteBootstrapComponent");
            var ioDevice = new AssemblyCatalog(typeof(DanteDeviceDriver).Assembly).Filter(part =>
                part.ExportDefinitions.All(e => e.ContractName != AttributedModelServices.GetContractName(typeof(IServerBootstrapComponent))));
            var container = new CompositionContainer(new AggregateCatalog(new TypeCatalog(bootstrap), ioDevice));
            container.ComposeExportedValue<IEnvironment>(environment);
            container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
            // The environment has started the Dante runtime, on which the process's ConMon client connects.
            Assert.True(SpinWait.SpinUntil(() => DanteAPI.ConMonClient.State == DanteFacade.ConMon.ClientState.Connected, 10000));
            // Read here (registered for metering messages): the metering tests stop the server to drive it themselves.
            MeteringStartedWithTheEnvironment = MeteringServer.Instance.IsStarted && SpinWait.SpinUntil(
                () => DanteAPI.ConMonClient.ChannelRegistrar.OutboundMonitoringChannels.Contains(DanteFacade.ConMon.ChannelType.Metering), 10000);
            return container;
        });

        [Fact]
        public void TheBootstrappedEnvironmentStartsMeteringAndHandsTheClientToTheKeepAliveCommand()
        {
            var container = Composed.Value;

            Assert.True(MeteringStartedWithTheEnvironment);
            Assert.Same(DanteAPI.ConMonClient, ConMonClientProvider.Instance.Client);
            Assert.IsAssignableFrom<IHandlesNetworkActivity>(container.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceNetworkActivityHandler>());
            string output = NetworkIO.Tests.DanteDotNet.DanteDiagnosticsTests.Type("DANTE\nKeepAlive\n..\n");
            Assert.Contains("Not performing keep-alive for any devices.", output);
        }

        /// <summary>
        /// The builder the browse handler hands a browsed node's properties to builds a driver of the
        /// registered model, found on the network (Detected), browsed and integrated.
        /// </summary>
        [Fact]
        public void ABrowsedNodeOfARegisteredModelBuildsItsDriverAsDetected()
        {
            var builder = Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(GlobalDanteDeviceDriversFactoryTests.Factory);
            var node = new BrowsedDeviceProperties("box-5", new DeviceId(1, 2, 3, 4, 5, 6, 7, 12), GlobalDanteDeviceDriversFactoryTests.BoxModel, "Test Maker");

            var driver = builder.BuildDriverForBrowsedDevice(node, type => true).Single();
            try
            {
                Assert.True(driver.WasAutoDetected);
                Assert.True(driver.HasBeenBrowsed);
                Assert.True(driver.IsIntegrated);
                Assert.Contains(driver, DanteDevicesHost.Instance.HostedDevices);
                // A second browse of the same node builds nothing new.
                Assert.Empty(builder.BuildDriverForBrowsedDevice(node, type => true));
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }
    
        private static readonly Id64 ConfigBoxModel = new Id64(0, 0, 0, 0, 0xAB, 0x17, 0x01, 0x03);

        private sealed class ConfigBoxModelClassification : DanteDeviceClassification
        {
            public ConfigBoxModelClassification() : base("Test Config Box Model") { }
            public override string ManufacturerId => "Test Maker";
            public override IEnumerable<Id64> ModelIds { get { yield return ConfigBoxModel; } }
        }

        /// <summary>A model whose driver has configuration data and records the configuration it is given.</summary>
        [DeviceClassification("Test Config Box Model")]
        private sealed class ConfigBoxDriver : DanteDeviceDriver
        {
            private static readonly SeverityTraceSource trace = new SeverityTraceSource("Tests.ConfigBoxDriver");
            public ConfigBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }
            public DanteDeviceConfigurationMemento Loaded { get; private set; }
            public override SeverityTraceSource Trace => trace;
            public override SeverityTraceSource InfoTrace => trace;
            public override void BuildConMonDeviceHost() { }
            protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment) => null;
            public override DanteDeviceConfigurationMemento BuildConfigData() => new SerialDanteDeviceConfigurationMemento
            {
                DataVersion = SerialDanteDeviceConfigurationMemento.CurrentVersion, ConnectionAddress = "127.0.0.1", ConnectionPort = 4441,
            };
            public override void LoadConfigData(DanteDeviceConfigurationMemento data) => Loaded = data;
        }

        private sealed class ConfigBoxDriverFactory : DeviceDriverFactory
        {
            private static readonly DanteDeviceClassification classification = new ConfigBoxModelClassification();
            public override DanteDeviceClassification DeviceClassification => classification;
            public override Type DeviceType => typeof(ConfigBoxDriver);
            protected internal override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new ConfigBoxDriver(host, indexOnHost);
        }

        /// <summary>
        /// The configuration of a browsed device's driver that leaves the host (taken by the snapshotter
        /// as the core components set it up) is loaded into the driver the builder next builds for
        /// the same device id.
        /// </summary>
        [Fact]
        public void ADriverRebuiltForABrowsedDeviceGetsItsSnapshottedConfigurationBack()
        {
            var builder = Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            DanteDeviceConfigurationSnapshotter.Instance.Initialise();
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new ConfigBoxDriverFactory());
            var node = new BrowsedDeviceProperties("box-6", new DeviceId(1, 2, 3, 4, 5, 6, 7, 13), ConfigBoxModel, "Test Maker");
            Assert.True(DanteDevicesHost.Instance.GenerateHostingIndex(out ushort index));
            var left = new ConfigBoxDriver(DanteDevicesHost.Instance, index);
            left.ApplyPreIntegrationBrowsedProperties(node);
            Assert.True(DanteDevicesHost.Instance.AttachDevice(left));
            DanteDevicesHost.Instance.HostedDevices.Remove(left, DeviceCollection.RemovalPolicy.Force);

            var rebuilt = (ConfigBoxDriver)builder.BuildDriverForBrowsedDevice(node, type => true).Single();
            try
            {
                Assert.Equal(left.BuildConfigData(), rebuilt.Loaded);
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(rebuilt, DeviceCollection.RemovalPolicy.Force);
            }
        }
    }
}
