using System;
using System.Linq;
using DanteFacade;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.WelveZo.Device;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using Xunit;

namespace NetworkIO.Tests.SB_16_12
{
    /// <summary>
    /// 069's DriverComposer as the Controller's ControllerDriverComposer runs it: a browsed SB 16.12 node gets the
    /// driver of its model, built, browsed and integrated by the environment's builder.
    /// </summary>
    [Collection("Console")]
    public class DriverComposerTests
    {
        /// <summary>
        /// Once per process: 084's parameter factories and lookups as the program's server
        /// bootstrap registers them, then the composer.
        /// </summary>
        internal static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
        {
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.ParameterFactories.Value);
            DriverComposer.ComposeDriver();
            return true;
        });

        private static DanteDeviceDriver Browse(string name, byte last, byte model) => BrowseNode(name, last, model);

        private static DanteDeviceDriver BrowseNode(string name, byte last, byte model)
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            Assert.True(Composed.Value);
            var node = new BrowsedDeviceProperties(name, new DeviceId(1, 2, 3, 4, 5, 6, 0x69, last), new Id64(0, 0, 0, 0, 0, model, 0x17, 0x97), "PRIRORA");
            return builder.BuildDriverForBrowsedDevice(node, type => true).Cast<DanteDeviceDriver>().Single();
        }

        [Fact]
        public void TheFullModelBuildsItsAnalogueAesModuleAndSwitchIoAndItsDeviceParameters()
        {
            var driver = Browse("sb1612-a", 1, 0xAB);
            try
            {
                Assert.Equal("SB_16_12_A_DeviceDriver", driver.GetType().Name);
                var audio = driver.GetDeviceIOCollection(SubHostId.Audio);
                Assert.Equal((16, 8), (audio.Inputs.Count(), audio.Outputs.Count()));
                Assert.Equal(4, driver.GetDeviceIOCollection(SubHostId.Aes).Inputs.Count());
                Assert.Equal(2, driver.GetDeviceIOCollection(SubHostId.ChannelSwitch).Inputs.Count());
                Assert.Equal(new[] { "DanteModule", "DanteModuleWithSrc" },
                    driver.GetDeviceIOCollection(SubHostId.DanteModule).Inputs.Select(io => io.GetType().Name));
                var parameters = ((IHostsAccessibleDeviceParameters<DeviceParameterId>)driver).ParametersById;
                Assert.IsType<IntDeviceParameter>(parameters[DeviceParameterId.DeviceIdAttribute]);
                Assert.IsType<LocalOwnershipStateDeviceParameter>(parameters[DeviceParameterId.LocalOwnershipAttribute]);
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }

        [Fact]
        public void TheCompensatedModelBuildsSixteenInputsOnly()
        {
            var driver = Browse("sb1612-b", 2, 0xBB);
            try
            {
                Assert.Equal("SB_16_12_B_DeviceDriver", driver.GetType().Name);
                var audio = driver.GetDeviceIOCollection(SubHostId.Audio);
                Assert.Equal((16, 0), (audio.Inputs.Count(), audio.Outputs.Count()));
                Assert.Null(driver.GetDeviceIOCollection(SubHostId.Aes));
                Assert.Null(driver.GetDeviceIOCollection(SubHostId.DanteModule));
                var parameters = ((IHostsAccessibleDeviceParameters<CompensatedDeviceParameterId>)driver).ParametersById;
                Assert.IsType<IntDeviceParameter>(parameters[CompensatedDeviceParameterId.DeviceIdAttribute]);
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }
    }
}
