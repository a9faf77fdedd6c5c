using System;
using System.Linq;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using Xunit;

namespace NetworkIO.Tests.SB_32_24
{
    /// <summary>
    /// 072's DriverComposer as the Controller runs it: a browsed SB 32.24 node gets the driver of
    /// its model, built, browsed and integrated by the environment's builder.
    /// </summary>
    [Collection("Console")]
    public class DriverComposerTests
    {
        /// <summary>Once per process: the program's parameter factories and lookups, then the composer.</summary>
        internal static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.ParameterFactories.Value);
            DriverComposer.ComposeDriver();
            return true;
        });

        private static DanteDeviceDriver Browse(string name, byte last, Id64 model)
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            Assert.True(Composed.Value);
            var node = new BrowsedDeviceProperties(name, new DeviceId(1, 2, 3, 4, 5, 6, 0x72, last), model, "PRIRORA");
            return builder.BuildDriverForBrowsedDevice(node, type => true).Cast<DanteDeviceDriver>().Single();
        }

        private static (int, int) Counts(DanteDeviceDriver driver, SubHostId subHost)
        {
            var collection = driver.GetDeviceIOCollection(subHost);
            return (collection.Inputs.Count(), collection.Outputs.Count());
        }

        [Fact]
        public void TheAModelBuildsItsIoAndJoinsItsInputFlagsToTheDeviceParameters()
        {
            var driver = Browse("sb3224-a", 1, new SB_32_24_A_DeviceClassification().ModelIds.Single());
            try
            {
                Assert.Equal("SB_32_24_A_DeviceDriver", driver.GetType().Name);
                Assert.Equal((32, 16), Counts(driver, SubHostId.Audio));
                Assert.Equal((8, 8), Counts(driver, SubHostId.Aes));
                Assert.Equal((2, 0), Counts(driver, SubHostId.DanteModule));
                Assert.Equal((4, 0), Counts(driver, SubHostId.ChannelSwitch));
                var parameters = ((IHostsAccessibleDeviceParameters<DeviceParameterId>)driver).ParametersById;
                Assert.IsType<LogicalOrDeviceParameter>(parameters[DeviceParameterId.AnySignalOverload]);
                Assert.IsType<LogicalOrDeviceParameter>(parameters[DeviceParameterId.AnyAttention]);
                Assert.Same(parameters[DeviceParameterId.ClearAllAttention], driver.GetClearAllAttentionDeviceParameter());
                Assert.IsType<LocalOwnershipStateDeviceParameter>(parameters[DeviceParameterId.OwnerState]);
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }

        [Fact]
        public void TheAModelLetsItsRoutingDeviceGoWhenTheDeviceIsDeassigned()
        {
            var driver = Browse("sb3224-a-routing", 3, new SB_32_24_A_DeviceClassification().ModelIds.Single());
            var routingDevice = PRIRORA.DanteDotNet.DanteAPI.Devices.OpenRemoteDevice("sb3224-a-routing");
            try
            {
                // As 084's RoutingDeviceAssigner assigns a driver its routing device and clears it
                // when the routing device is destroyed.
                driver.DanteRoutingDeviceHost.RoutingDevice = routingDevice;

                Assert.Null(Record.Exception(() => driver.DanteRoutingDeviceHost.RoutingDevice = null));
                Assert.Null(driver.DanteRoutingDeviceHost.RoutingDevice);
            }
            finally
            {
                routingDevice.Dispose();
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }

        [Fact]
        public void TheBModelBuildsCompensatedInputsOnly()
        {
            var driver = Browse("sb3224-b", 2, new SB_32_24_B_DeviceClassification().ModelIds.Single());
            try
            {
                Assert.Equal("SB_32_24_B_DeviceDriver", driver.GetType().Name);
                Assert.Equal((32, 0), Counts(driver, SubHostId.Audio));
                Assert.Null(driver.GetDeviceIOCollection(SubHostId.Aes));
                var parameters = ((IHostsAccessibleDeviceParameters<CompensatedDeviceParameterId>)driver).ParametersById;
                Assert.IsType<LocalOwnershipStateDeviceParameter>(parameters[CompensatedDeviceParameterId.OwnershipState]);
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }
    }
}
