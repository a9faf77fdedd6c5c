using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODevice
{
    /// <summary>
    /// A device driver registered with the global factory, as a part's DriverComposer.ComposeDriver()
    /// registers it, is picked for a browsed node of its model and builds its device on the Dante
    /// devices host.
    /// </summary>
    [Collection("Console")]
    public class GlobalDanteDeviceDriversFactoryTests
    {
        private const string Maker = "Test Maker";
        internal static readonly Id64 BoxModel = new Id64(0, 0, 0, 0, 0xAB, 0x17, 0x01, 0x01);

        private sealed class TestBoxModelClassification : DanteDeviceClassification
        {
            public TestBoxModelClassification() : base("Test Box Model") { }
            public override string ManufacturerId => Maker;
            public override IEnumerable<Id64> ModelIds { get { yield return BoxModel; } }
        }

        [DeviceClassification("Test Box Model")]
        private sealed class TestBoxDriver : DanteDeviceDriver
        {
            private static readonly SeverityTraceSource trace = new SeverityTraceSource("Tests.TestBoxDriver");
            public TestBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }
            public bool ConMonDeviceHostBuilt { get; private set; }
            public override SeverityTraceSource Trace => trace;
            public override SeverityTraceSource InfoTrace => trace;
            public override void BuildConMonDeviceHost() => ConMonDeviceHostBuilt = true;
            protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment) => null;
        }

        internal sealed class TestBoxDriverFactory : DeviceDriverFactory
        {
            private static readonly DanteDeviceClassification classification = new TestBoxModelClassification();
            public override DanteDeviceClassification DeviceClassification => classification;
            public override Type DeviceType => typeof(TestBoxDriver);
            protected internal override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new TestBoxDriver(host, indexOnHost);
        }

        private sealed class Environment : IEnvironment
        {
            public Container Services { get; } = new Container();
        }

        /// <summary>
        /// DanteComponent and its IODevice level composed as the program's server bootstrap composes
        /// them (a catalog of those parts only, since the program's other 084 components register
        /// once per process); the IODevice level is added under a level of its own, as the DANTE
        /// level adds it.
        /// </summary>
        private static readonly Lazy<CompositionContainer> Composed = new Lazy<CompositionContainer>(() =>
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(global::TempestDante.IODevice.DanteComponent),
                typeof(global::TempestDante.IODevice.DanteDevicesTopCmdLevelComponent), typeof(global::TempestDante.IODevice.SupportedClassificationsDeviceCommand)));
            container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
            foreach (var command in container.GetExportedValues<ICommand>())
                command.AddToLevel(Singleton<Interp>.Instance.FindOrAddLevel("TDIO", "Tempest Dante I/O devices"));
            return container;
        });

        internal static readonly TestBoxDriverFactory Factory = new TestBoxDriverFactory();

        /// <summary>
        /// The factory registered as a part's DriverComposer.ComposeDriver() registers it; the
        /// browsed node's driver type picked from it and its device built on the Dante host.
        /// </summary>
        private static TestBoxDriver Build(BrowsedDeviceProperties node, out ushort index)
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(Factory);
            Type[] types = GlobalDanteDeviceDriversFactory.Instance.GetGenericDeviceTypesFor(node).ToArray();
            Assert.Equal(new[] { typeof(TestBoxDriver) }, types);
            Assert.True(GlobalDanteDeviceDriversFactory.Instance.CanCreateDeviceDriversFor(node, types[0]));
            Assert.True(DanteDevicesHost.Instance.GenerateHostingIndex(out index));
            using (var builder = new DeviceBuilder(DanteDevicesHost.Instance))
                return builder.GetOrBuildDevice(index, GlobalDanteDeviceDriversFactory.Instance, types[0], DeviceOrigin.Detected) as TestBoxDriver;
        }

        [Fact]
        public void TheDeviceLevelOfAnIntegratedDriverAnswersName()
        {
            var unused = Composed.Value;
            var node = new BrowsedDeviceProperties("box-3", new DeviceId(1, 2, 3, 4, 5, 6, 7, 10), BoxModel, Maker);
            var driver = Build(node, out ushort index);
            try
            {
                var environment = new Environment();
                environment.Services.Register(NetworkIO.Tests.SolraLor.SolraLorCommandsTests.Start());
                Assert.True(driver.IntegrateIntoEnvironment(environment));

                string output = CmdInterpTests.Type("TDIO IODevice D" + index + " NAME\n");

                Assert.Contains("Device at " + index + ": \"" + driver.Name + "\"", output);
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }

        /// <summary>
        /// Integrating a driver (the host may transmit to it by default) registers the host's
        /// permission on the device (owner, overriding, controller) and the device's own (guest,
        /// interruptible, controller).
        /// </summary>
        [Fact]
        public void IntegratingADriverRegistersTheHostsAndTheDevicesPermissions()
        {
            var node = new BrowsedDeviceProperties("box-4", new DeviceId(1, 2, 3, 4, 5, 6, 7, 11), BoxModel, Maker);
            var driver = Build(node, out ushort index);
            try
            {
                var environment = new Environment();
                var netManager = NetworkIO.Tests.SolraLor.SolraLorCommandsTests.Start();
                environment.Services.Register(netManager);
                Assert.True(driver.IntegrateIntoEnvironment(environment));

                var properties = new DevicePermissionsConfiguration(driver);
                var onDevice = netManager.Permissions.Permissions.Where(p => p.Target.Equals(properties.DeviceAddress)).ToArray();
                var host = onDevice.Single(p => !p.AppliesTo.Equals(properties.DeviceAddress));
                var self = onDevice.Single(p => p.AppliesTo.Equals(properties.DeviceAddress));
                Assert.True(properties.HostCanTransmitToDevice);
                Assert.Equal((OwnerLevel.Owner, Priority.Overriding, ControlLevel.Controller), (host.OwnerLevel, host.Priority, host.ControlLevel));
                Assert.Equal((OwnerLevel.Guest, Priority.Interruptible, ControlLevel.Controller), (self.OwnerLevel, self.Priority, self.ControlLevel));
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }

        [Fact]
        public void ARegisteredDriverIsPickedForABrowsedNodeOfItsModelAndBuildsItsDevice()
        {
            var node = new BrowsedDeviceProperties("box-1", new DeviceId(1, 2, 3, 4, 5, 6, 7, 8), BoxModel, Maker);
            var driver = Build(node, out ushort index);
            try
            {
                Assert.NotNull(driver);
                Assert.Same(Factory.DeviceClassification, driver.DanteDeviceClassification);
                Assert.True(driver.ConMonDeviceHostBuilt);
                Assert.Same(driver, DanteDevicesHost.Instance.GetDeviceAtIndex(index));
            }
            finally
            {
                if (driver != null)
                    DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }

            var otherModel = new BrowsedDeviceProperties("box-2", new DeviceId(1, 2, 3, 4, 5, 6, 7, 9), new Id64(0, 0, 0, 0, 0xAB, 0x17, 0x01, 0x02), Maker);
            Assert.Empty(GlobalDanteDeviceDriversFactory.Instance.GetGenericDeviceTypesFor(otherModel));
        }
    }
}
