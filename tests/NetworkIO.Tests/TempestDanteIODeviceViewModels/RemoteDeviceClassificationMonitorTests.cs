using System.Linq;
using DanteFacade;
using NetworkIO.Tests.TempestDanteGenericControl;
using NetworkIO.Tests.TempestDanteIODevice;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.ViewModels;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODeviceViewModels
{
    /// <summary>
    /// 086's monitor, as the Controller starts it after registering its device view-model
    /// handlers, follows the Dante devices 085's composer publishes and hands each to the handler
    /// of its classification. The handler's view model needs WPF, so this one declines to build it.
    /// </summary>
    [Collection("Console")]
    public class RemoteDeviceClassificationMonitorTests
    {
        [DeviceClassification("Test Box Model")]
        private sealed class TestBoxHandler : DanteDeviceClassificationsHandler
        {
            public int Built;

            protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
            {
                Built++;
                return null;
            }
        }

        [Fact]
        public void ABrowsedDanteDeviceIsHandedToTheHandlerOfItsClassification()
        {
            // The program's early bootstrap registers 050's device functions, classification among them.
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
            var builder = DanteDeviceIOEnvironmentTests.Composed.Value.GetExportedValue<global::TempestDante.IODevice.BrowsedDeviceDriverBuilder>();
            Assert.True(DriverComposerTests.Composed.Value);
            var handler = new TestBoxHandler();
            new RemoteDeviceClassificationMonitor();
            int before = handler.Built;
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(GlobalDanteDeviceDriversFactoryTests.Factory);
            var node = new BrowsedDeviceProperties("vm-handled", new DeviceId(1, 2, 3, 4, 5, 6, 7, 32), GlobalDanteDeviceDriversFactoryTests.BoxModel, "Test Maker");

            var driver = builder.BuildDriverForBrowsedDevice(node, type => true).Single();
            try
            {
                Assert.Equal(before + 1, handler.Built);
            }
            finally
            {
                DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);
            }
        }
    }
}
