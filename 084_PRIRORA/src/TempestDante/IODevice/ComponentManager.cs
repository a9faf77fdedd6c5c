/*
 * Tears down a Dante device driver in a fixed order. First ActivitySerializer detaches the driver
 * from ConMon, metering and channel subscriptions. Then the driver is removed from the hosted
 * devices collection without being disposed there. Finally the driver is disposed exactly once
 * here.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.IODevice
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ComponentManager
    {
        [ImportingConstructor]
        private ComponentManager(ActivitySerializer deviceDriverDisintegrator)
        {
            this.deviceDriverDisintegrator = deviceDriverDisintegrator;
        }
        private readonly ActivitySerializer deviceDriverDisintegrator;
        private static readonly SeverityTraceSource traceSource = new("TempestDante.IODevice.Destruction.DeviceDriverDestroyer");

        /// <summary>
        /// Disintegration reads driver members such as ConMonDeviceHost and Name, so it must run
        /// before Dispose. If it throws, the driver stays hosted and is not disposed.
        /// </summary>
        public void GenerateAspect(DanteDeviceDriver deviceDriver)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "TearDownDeviceDriver({0}).", deviceDriver);

            deviceDriverDisintegrator.GenerateAspect(deviceDriver);

            RemoveFromHostedDevices(deviceDriver);

            deviceDriver.Dispose();
        }

        private void RemoveFromHostedDevices(DanteDeviceDriver deviceDriver)
        {
            // DoNotDispose keeps the collection from disposing the driver, because GenerateAspect
            // disposes it right after this call.
            DanteDevicesHost.Instance.HostedDevices.Remove(deviceDriver, DeviceCollection.RemovalPolicy.DoNotDispose);
        }
    }
}
