using System;
using System.Collections;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DanteFacade;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.WelveZo.Device;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.DanteStageBox
{
    /// <summary>
    /// 019's drivers, composed as the controller composes them (DriverComposer.ComposeDriver() registering
    /// with the global Dante driver factory), and its STAGEbox level under the Dante devices' level.
    /// </summary>
    [Collection("Console")]
    public class StageBoxDriverTests : IClassFixture<StageBoxDriverTests.ComposedDrivers>
    {
        /// <summary>
        /// 084's parameter factories and lookups, as the program's server bootstrap registers them,
        /// then the composer, once per process.
        /// </summary>
        public sealed class ComposedDrivers
        {
            private static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
            {
                Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.ParameterFactories.Value);
                DriverComposer.ComposeDriver();
                return true;
            });

            public ComposedDrivers() => Assert.True(Composed.Value);
        }

        private static int Count(DanteDeviceDriver driver, string baseTypeName) =>
            driver.DanteDeviceIO.Count(io =>
            {
                for (var type = io.GetType(); type != null; type = type.BaseType)
                    if (type.Name == baseTypeName)
                        return true;
                return false;
            });

        /// <summary>
        /// A browsed node of the 8 I/O or the 16 In model builds (through the browse handler) the driver
        /// of each of its two registered kinds, with its channels and the device's gain conditioning.
        /// </summary>
        [Theory]
        [InlineData(0x8B, "UncompensatedEightInOutDeviceDriver", 1, 8, 8, 4, 4)]
        [InlineData(0x8B, "CompensatedInput8Driver", 2, 8, 0, 0, 0)]
        [InlineData(0x8C, "UncompensatedSixteenInDeviceDriver", 3, 16, 0, 4, 4)]
        [InlineData(0x8C, "CompensatedInput16Driver", 4, 16, 0, 0, 0)]
        public void EachModelsDriverIsChosenForABrowsedNodeOfItsModelAndBuildsItsDevice(
            byte model, string driverName, byte node, int audioInputs, int audioOutputs, int gpis, int gpos)
        {
            var properties = new BrowsedDeviceProperties("stagebox-" + node, new DeviceId(1, 2, 3, 4, 5, 6, 19, node),
                new Id64(0, 0, 0, 0, 0, 0x0B, 0x17, model), "PRIRORA");

            var composed = NetworkIO.Tests.TempestDanteIODevice.DanteDeviceIOEnvironmentTests.Composed.Value;
            var builder = composed.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();

            var driver = builder.BuildDriverForBrowsedDevice(properties, type => type.Name == driverName).Single();
            try
            {
                Assert.True(driver.IsIntegrated);
                Assert.Equal(audioInputs, Count(driver, "AudioInputChannel`1"));
                Assert.Equal(audioOutputs, Count(driver, "AudioOutputChannel`1"));
                Assert.Equal(gpis, driver.DanteDeviceIO.OfType<DanteDeviceIO<GpiInputParameterId>>().Count());
                Assert.Equal(gpos, driver.DanteDeviceIO.OfType<DanteDeviceIO<GpiOutputParameterId>>().Count());
                var conditioning = (IProvidesAnalogueGainConditioning)driver;
                Assert.NotNull(conditioning.OperatingLevel);
                Assert.NotNull(conditioning.AutoPadEnable);
            }
            finally
            {
                NetworkIO.Tests.TempestDanteIODevice.DanteDeviceIOEnvironmentTests.Purge((DanteDeviceDriver)driver);
                driver.Dispose();
            }
        }

        /// <summary>
        /// The STAGEbox level joins the Dante devices' IODevice level (084's DanteDevicesTopCmdLevelComponent
        /// imports it as a device command) and lists its commands.
        /// </summary>
        [Fact]
        public void TheStageBoxLevelRunsUnderTheDanteDevicesLevel()
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new TypeCatalog(typeof(global::TempestDante.IODevice.DanteDevicesTopCmdLevelComponent)),
                new AssemblyCatalog(typeof(DriverComposer).Assembly)));
            foreach (var command in container.GetExportedValues<ICommand>())
                command.AddToLevel(Singleton<Interp>.Instance.FindOrAddLevel("SBIO", "Stage box devices"));

            string output = CmdInterpTests.Type("SBIO IODevice STAGEbox ?\n");

            Assert.Contains("SHOWdevices", output);
            Assert.Contains("AUTOGAIN", output);
        }
    }
}
