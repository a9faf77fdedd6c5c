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
    /// 069's DriverComposer as the Controller's LoaderTrait runs it: a browsed SB 16.12 node gets the
    /// driver of its model, built, browsed and integrated by the environment's builder.
    /// </summary>
    [Collection("Console")]
    public class DriverComposerTests
    {
        /// <summary>
        /// Once per process: the composer registers one-per-process factories and lookups. The
        /// parameter factories its lookups name are those 084's ParameterFactoryBuilder bootstrap
        /// registers (still out of 084's build); the mic-mode tests register two of them already.
        /// </summary>
        private static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MicModeAutoReadOnlyHandlerTests).TypeHandle);
            ParameterFactoryRepository.Instance.RegisterParameterFactories(
                new CompensatedGainParameterFactory(), new CompensatingTrimGainParameterFactory(), new GainParameterFactory(),
                new IntParameterFactory(), new LogicalOrParameterFactory(), new MeterSlotParameterFactory(),
                new MultiSwitchStateParameterFactory(), new SignalOverloadFlagParameterFactory(), new StringParameterFactory(),
                new SwitchParameterFactory(), new EventCountDeviceParameter.Factory(), new LatchingFlagDeviceParameter.Factory(),
                new ResetDeviceMacroDeviceParameter.Factory(), new ResetLabelMacroDeviceParameter.Factory(),
                new LocalOwnershipStateDeviceParameter.Factory(), new OwnAllUnownedDomainsDeviceParameter.Factory(),
                new OwnerNameDeviceParameter.Factory(new OwnershipResolver()), new OwnOrTakeAllDomainsDeviceParameter.Factory(),
                new ReleaseAllOwnedDomainsDeviceParameter.Factory());
            DriverComposer.ComposeDriver();
            return true;
        });

        /// <summary>
        /// The fan, PSU and temperature lookups are registered by 084's ParameterFactoryLookupBuilder
        /// in the server bootstrap, which BootstrapCompositionTests runs once per process: where it
        /// has not run yet they are registered here for the browse and taken out again after it.
        /// </summary>
        private static DanteDeviceDriver Browse(string name, byte last, byte model)
        {
            var lookups = (System.Collections.IDictionary)typeof(ParameterFactoryRepository)
                .GetField("parameterFactoryLookupsByType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(ParameterFactoryRepository.Instance);
            bool bootstrapped = lookups.Contains(typeof(PRIRORA.DanteStageBox.TemperatureSensorParameterId));
            if (!bootstrapped)
                new ParameterFactoryLookupBuilder();
            try
            {
                return BrowseNode(name, last, model);
            }
            finally
            {
                if (!bootstrapped)
                    foreach (var type in new[] { typeof(PRIRORA.DanteStageBox.FanParameterId), typeof(PRIRORA.DanteStageBox.PsuParameterId), typeof(PRIRORA.DanteStageBox.TemperatureSensorParameterId) })
                        lookups.Remove(type);
            }
        }

        private static DanteDeviceDriver BrowseNode(string name, byte last, byte model)
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.AssistantService>();
            Assert.True(Composed.Value);
            var node = new BrowsedDeviceProperties(name, new DeviceId(1, 2, 3, 4, 5, 6, 0x69, last), new Id64(0, 0, 0, 0, 0, model, 0x17, 0x97), "PRIRORA");
            return builder.ExtractAssembly(node, type => true).Cast<DanteDeviceDriver>().Single();
        }

        /// <summary>
        /// Takes the device out of the process as 084's purger (out of the build) does: off the
        /// host, off the ConMon gateway, and its host domain off the net manager.
        /// </summary>
        private static void Remove(DanteDeviceDriver driver)
        {
            var address = driver.NetHost.Address;
            var conMonDevice = driver.ConMonDeviceHost?.ConMonDevice;
            var gateway = driver.ConMonMessagingGateway;
            DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            if (conMonDevice != null)
                gateway?.RemoveDevice(conMonDevice);
            NetworkIO.Tests.SolraLor.SolraLorCommandsTests.Start().Domains.Deregister(address);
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
                Remove(driver);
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
                Remove(driver);
            }
        }
    }
}
