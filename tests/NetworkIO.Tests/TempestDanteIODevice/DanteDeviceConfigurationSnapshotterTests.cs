using System;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODevice
{
    /// <summary>
    /// The configuration of a Dante device driver that leaves the host, with the snapshotter set up
    /// as 084's CoreComponentsInitialiser sets it up, is retrieved by the device id, also from the
    /// snapshotter serialised and read back with the memento types it was given.
    /// </summary>
    [Collection("Console")]
    public class DanteDeviceConfigurationSnapshotterTests
    {
        private sealed class SerialBoxDriver : DanteDeviceDriver
        {
            private static readonly SeverityTraceSource trace = new SeverityTraceSource("Tests.SerialBoxDriver");
            public SerialBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }
            public override SeverityTraceSource Trace => trace;
            public override SeverityTraceSource InfoTrace => trace;
            public override void BuildConMonDeviceHost() { }
            protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment) => null;
            public override DanteDeviceConfigurationMemento BuildConfigData() => new SerialDanteDeviceConfigurationMemento
            {
                DataVersion = SerialDanteDeviceConfigurationMemento.CurrentVersion, ConnectionAddress = "127.0.0.1", ConnectionPort = 4440,
            };
        }

        [Fact]
        public void AConfigurationTakenAsTheDeviceLeavesIsRetrievedByItsDeviceId()
        {
            DanteDeviceConfigurationSnapshotter.AddKnownTypes(new[] {
                typeof(DanteDeviceConfigurationMemento), typeof(SerialDanteDeviceConfigurationMemento) });
            DanteDeviceConfigurationSnapshotter.Instance.Initialise();

            Assert.True(DanteDevicesHost.Instance.GenerateHostingIndex(out ushort index));
            var driver = new SerialBoxDriver(DanteDevicesHost.Instance, index);
            Assert.True(DanteDevicesHost.Instance.AttachDevice(driver));
            Assert.False(DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(driver.DeviceId, out _));
            DanteDevicesHost.Instance.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Force);

            Assert.True(DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(driver.DeviceId, out var taken));
            Assert.Equal(driver.BuildConfigData(), taken);
        }
    }
}
