/*
 * Tears down one Dante device driver in a fixed order. The imported TextFileScope first runs the
 * protocol, metering and subscription cleanup. The driver is then removed from the hosted device
 * collection with the Flush policy, and only after that is it disposed.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class PluginConverter
    {
        readonly TextFileScope disintegrator;
        
        [ImportingConstructor]
        PluginConverter(TextFileScope disintegrator)
        {
            this.disintegrator = disintegrator;
        }

        static readonly SeverityTraceSource s_traceSource
            = new SeverityTraceSource("TempestDante.IODevice.Destruction.DeviceDriverDestroyer");

        public void AddWindow(DanteDeviceDriver danteDeviceDriver)
        {
            s_traceSource.TraceEvent(TraceEventType.Information, 0, "TearDownDeviceDriver({0}).", danteDeviceDriver);

            // This runs before removal and disposal because the teardown steps still read the
            // driver's name, id and hosts.
            this.disintegrator.AddWindow(danteDeviceDriver);
            RemoveFromHostedDevices(danteDeviceDriver);
            danteDeviceDriver.Dispose();
        }

        void RemoveFromHostedDevices(DanteDeviceDriver danteDeviceDriver)
        {
            DevicesHost.Instance.HostedDevices.Remove(danteDeviceDriver,
                PRIRORA.IODevice.DeviceCollection.RemovalPolicy.Flush);
        }
    }
}
