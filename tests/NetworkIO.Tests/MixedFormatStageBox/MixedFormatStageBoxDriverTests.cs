// Pending: compiles once the device chain group of 054_MixedFormatStageBoxDriver/MixedFormatStageBox.Driver.csproj and the
// four drivers (001, 037, 038, 039) come into the build (they wait for 084); then rename this file to .cs. It passed
// with those 084 gaps filled locally.
using System;
using System.Linq;
using DanteFacade;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using NetworkIO.Tests.TempestDanteIODevice;
using Xunit;

namespace NetworkIO.Tests.MixedFormatStageBox
{
    /// <summary>
    /// The mixed-format stage box drivers, composed as the Controller composes them (054's composer,
    /// then each model's), are chosen for a browsed node of their model and build their channels.
    /// </summary>
    [Collection("Console")]
    public class MixedFormatStageBoxDriverTests
    {
        /// <summary>Registration is process-wide: once per process.</summary>
        internal static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
        {
            // The program's server bootstrap creates 084's parameter factories and the lookups of the fan, PSU and
            // temperature sensor parameters.
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.ParameterFactories.Value);
            PRIRORA.MixedFormatStageBox.Driver.DriverComposer.ComposeDriver();
            PRIRORA.A16_D16.Driver.DriverComposer.ComposeDriver();
            PRIRORA.PatchR.FullDriver.DriverComposer.ComposeDriver();
            PRIRORA.A32.Driver.DriverComposer.ComposeDriver();
            PRIRORA.D64.Driver.DriverComposer.ComposeDriver();
            return true;
        });

        private static int Count(DanteDeviceDriver driver, SubHostId subHost, bool inputs)
        {
            var collection = driver.GetDeviceIOCollection(subHost);
            return collection == null ? 0 : (inputs ? collection.Inputs : collection.Outputs).Count();
        }

        [Theory]
        [InlineData(0x99, "PRIRORA", typeof(PRIRORA.A16_D16.Driver.DeviceDriver), 16, 16, 4, 16, 16, 4, 4)]
        [InlineData(0x9e, "", typeof(PRIRORA.PatchR.FullDriver.DeviceDriver), 16, 16, 4, 16, 16, 4, 4)]
        [InlineData(0x9a, "PRIRORA", typeof(PRIRORA.A32.Driver.DeviceDriver), 32, 32, 0, 0, 0, 0, 0)]
        [InlineData(0x9b, "PRIRORA", typeof(PRIRORA.D64.Driver.DeviceDriver), 0, 0, 0, 64, 64, 0, 0)]
        public void AComposedDriverIsChosenForItsModelAndBuildsItsChannels(byte model, string maker, Type driverType,
            int audioIn, int audioOut, int micIn, int aesIn, int aesOut, int gpi, int gpo)
        {
            Assert.True(Composed.Value);
            var node = new BrowsedDeviceProperties("mfsb-" + model, new DeviceId(1, 2, 3, 4, 5, 6, 0x54, model),
                new Id64(0, 0, 0, 0, 0, 0xAB, 0x17, model), maker);
            Type[] types = GlobalDanteDeviceDriversFactory.Instance.GetGenericDeviceTypesFor(node).ToArray();
            Assert.Equal(new[] { driverType }, types);

            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            var driver = (DanteDeviceDriver)builder.BuildDriverForBrowsedDevice(node, type => true).Single();
            try
            {
                Assert.IsType(driverType, driver);
                Assert.Equal((audioIn, audioOut, aesIn, aesOut, gpi, gpo, aesIn / 2),
                    (Count(driver, SubHostId.Audio, true), Count(driver, SubHostId.Audio, false), Count(driver, SubHostId.Aes, true),
                     Count(driver, SubHostId.Aes, false), Count(driver, SubHostId.Gpi, true), Count(driver, SubHostId.Gpi, false),
                     Count(driver, SubHostId.ChannelSwitch, true)));
                Assert.Equal(micIn, driver.DanteDeviceIO.OfType<DanteDeviceIO<AnalogueInputWithMicParameterId>>().Count());
            }
            finally
            {
                DanteDeviceIOEnvironmentTests.Purge(driver);
            }
        }
    }
}
