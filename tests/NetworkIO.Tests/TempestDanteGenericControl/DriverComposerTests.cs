using System;
using System.Collections.Generic;
using System.Linq;
using NetworkIO.Tests.TempestDanteIODevice;
using DanteFacade;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.GenericControl;
using Xunit;

namespace NetworkIO.Tests.TempestDanteGenericControl
{
    /// <summary>
    /// 085's DriverComposer as the Controller's ControllerDriverComposer runs it: the Dante devices
    /// monitor gives each Dante device on DanteDevicesHost a DeviceController and reports its index
    /// through the function 049's index allocations monitor reads.
    /// </summary>
    [Collection("Console")]
    public class DriverComposerTests
    {
        /// <summary>Once per process: the composer registers one-per-process factories.</summary>
        internal static readonly Lazy<bool> Composed = new Lazy<bool>(() =>
        {
            Assert.NotNull(AssignerTests.TheAssigner);
            DriverComposer.ComposeDriver();
            return true;
        });

        private static EventAssignerControl Show(string name, FunctionId functionId, Action<ValueEventArgs> shown)
        {
            var control = new EventAssignerControl(name, AssignerRegularity.PerAutomatic, 0, 0);
            control.DisplayChanged += (sender, e) => shown(e);
            AssignerTests.TheAssigner.AssignById(control, functionId, AssignerFunctionLocation.Here);
            return control;
        }

        [Fact]
        public void ABrowsedDanteDeviceGetsAControllerItsIndexIsReportedAllocatedAndItsFunctionsShowIt()
        {
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.AssistantService>();
            Assert.True(Composed.Value);
            List<int> allocated = null;
            Show("GcAllocatedIndices", new FunctionId("PerRemoteIODevice", AssignerRegularity.PerRemoteIODevice, 0, 0),
                e => { if (e is IntListValueEventArgs list) allocated = list.IntListValue; });
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(GlobalDanteDeviceDriversFactoryTests.Factory);
            var node = new BrowsedDeviceProperties("gc-composed", new DeviceId(1, 2, 3, 4, 5, 6, 7, 31), GlobalDanteDeviceDriversFactoryTests.BoxModel, "Test Maker");

            var driver = builder.ExtractAssembly(node, type => true).Single();
            try
            {
                Assert.Equal(new[] { (int)driver.IndexOnHost }, allocated);
                // The controller's components take the regular, one past the hosting index.
                LedStatus browsed = LedStatus.NotSet;
                Show("GcComposedBrowsed", new FunctionId("DeviceHasBeenBrowsed", AssignerRegularity.PerRemoteIODevice, driver.IndexOnHost + 1, 0),
                    e => { if (e is LedValueEventArgs led) browsed = led.LedStatus; });
                Assert.Equal(LedStatus.On, browsed);
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }
    }
}
