using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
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

        /// <summary>
        /// Once per process (the environment refuses a second construction and registers itself as
        /// the process's ConMon client provider): 082's bootstrap component and 084's parts other
        /// than its bootstrap components (those the program's server bootstrap registers once).
        /// </summary>
        internal static readonly Lazy<CompositionContainer> Composed = new Lazy<CompositionContainer>(() =>
        {
            DanteAPI.DanteRuntime.Start();
            Assert.True(SpinWait.SpinUntil(() => DanteAPI.ConMonClient.State == DanteFacade.ConMon.ClientState.Connected, 10000));
            EnvironmentConfigurationSpecifier.Instance.RegisterSpecifier(new ControllerConfiguration());
            var environment = new DeviceEnvironment();
            environment.Services.Register(NetworkIO.Tests.SolraLor.SolraLorCommandsTests.Start());

            var bootstrap = typeof(TempestDanteEnvironment).Assembly.GetType("TempestDante.DanteBootstrapComponent");
            var ioDevice = new AssemblyCatalog(typeof(DanteDeviceDriver).Assembly).Filter(part =>
                part.ExportDefinitions.All(e => e.ContractName != AttributedModelServices.GetContractName(typeof(IServerBootstrapComponent))));
            var container = new CompositionContainer(new AggregateCatalog(new TypeCatalog(bootstrap), ioDevice));
            container.ComposeExportedValue<IEnvironment>(environment);
            container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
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
            var builder = Composed.Value.GetExportedValue<DatabaseContext>();
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(GlobalDanteDeviceDriversFactoryTests.Factory);
            var node = new BrowsedDeviceProperties("box-5", new DeviceId(1, 2, 3, 4, 5, 6, 7, 12), GlobalDanteDeviceDriversFactoryTests.BoxModel, "Test Maker");

            var driver = builder.QuoteSolution(node, type => true).Single();
            try
            {
                Assert.True(driver.WasAutoDetected);
                Assert.True(driver.HasBeenBrowsed);
                Assert.True(driver.IsIntegrated);
                Assert.Contains(driver, DanteDevicesHost.Instance.HostedDevices);
                // A second browse of the same node builds nothing new.
                Assert.Empty(builder.QuoteSolution(node, type => true));
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }
    }
}
