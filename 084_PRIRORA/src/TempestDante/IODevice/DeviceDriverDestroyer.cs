/*
 * Tears a Dante device driver down in a fixed order: it is disintegrated through the imported
 * helper, forced out of the hosted device collection, then disposed. Disposal comes last, after
 * the driver has left the host. The class is a shared MEF part built through its private importing
 * constructor.
 */
namespace TempestDante.IODevice
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;

    using PRIRORA.IODevice;

    using PRIRORA.Severity;

    using PRIRORA.TempestDante.IODevice;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeviceDriverDestroyer
    {
        private readonly DeviceDriverDisintegrator driverDestructionHelper;

        [ImportingConstructor]
        private DeviceDriverDestroyer(DeviceDriverDisintegrator driverDestructionHelper)
        {
            this.driverDestructionHelper = driverDestructionHelper;
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("TempestDante.IODevice.Destruction.DeviceDriverDestroyer");

        public void TearDownDeviceDriver(DanteDeviceDriver deviceDriver)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "TearDownDeviceDriver({0}).", deviceDriver);
            this.driverDestructionHelper.DisintegrateDevice(deviceDriver);
            RemoveFromHost(deviceDriver);

            deviceDriver.Dispose();
        }

        private void RemoveFromHost(DanteDeviceDriver deviceDriver) =>
            DanteDevicesHost.Instance.HostedDevices.Remove(deviceDriver, DeviceCollection.RemovalPolicy.Force);
    }
}
