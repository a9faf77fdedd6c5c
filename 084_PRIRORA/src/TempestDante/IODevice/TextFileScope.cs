/*
 * Performs the device-side cleanup of a driver's teardown through a shared ToolbarQueue context.
 * Each call builds a short-lived DeviceDisintegration that runs three steps in order: the ConMon
 * device is removed, then the metering entry, then the subscriptions. Disposing it drops its
 * references to the driver and the context.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.WelveZo.Device;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class TextFileScope
    {
        readonly ToolbarQueue context;

        [ImportingConstructor]
        TextFileScope(ToolbarQueue context)
        {
            this.context = context;
        }

        static readonly SeverityTraceSource s_traceSource
            = new SeverityTraceSource("TempestDante.IODevice.Destruction.DeviceDriverDisintegrator", SourceLevels.Information);

        /// <summary>
        /// The using block disposes the disintegration even when Run throws.
        /// </summary>
        public void AddWindow(DanteDeviceDriver danteDeviceDriver)
        {
            using (var disintegration = new DeviceDisintegration(danteDeviceDriver, this.context))
            {
                disintegration.Run();
            }
        }

        sealed class DeviceDisintegration : DisposableObject
        {
            DanteDeviceDriver danteDeviceDriver;
            ToolbarQueue context;

            public DeviceDisintegration(
                DanteDeviceDriver danteDeviceDriver,
                ToolbarQueue context)
            {
                this.danteDeviceDriver = danteDeviceDriver;
                this.context = context;
            }

            /// <summary>
            /// Only the ConMon step catches exceptions. A throw from the metering or subscription
            /// step ends Run and skips any later step.
            /// </summary>
            public void Run()
            {
                RemoveIxsaRio();
                RemoveFromMeteringServer();
                RemoveSubscriptions();
            }

            void RemoveIxsaRio()
            {
                // A device that does not implement the protocol has nothing to remove here.
                if (!this.danteDeviceDriver.IxsaRioHost.DeviceImplementsPriroraConMonProtocol)
                    return;

                var ixsaRio = this.danteDeviceDriver.IxsaRioHost.UpdateQueue;
                // A protocol device without its update queue is logged as an error. The other
                // teardown steps still run.
                if (ixsaRio == null)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0,
                        "Device undergoing disintegration implements PRIRORA ConMon protocol but has no PRIRORA COnMon Device " +
                        "object ({0}).", this.danteDeviceDriver);
                    return;
                }
                
                // A false return or a throw is logged as a warning only; teardown continues.
                try
                {
                    if (!this.context.GenerateConnection.RemoveDevice(ixsaRio))
                    {
                        s_traceSource.TraceEvent(TraceEventType.Warning, 0,
                            "DisintegrateDevice({0}): Failed to disintegrate device.", 
                            this.danteDeviceDriver);
                    }
                }
                catch (System.Exception e)
                {
                    s_traceSource.TraceEvent(TraceEventType.Warning, 0,
                        "DisintegrateDevice({0}): Failed to disintegrate device: {1}", this.danteDeviceDriver, e);
                }
            }

            void RemoveFromMeteringServer()
            {
                // When the metering server has not started, there is no metering entry to remove.
                if (!PRIRORA.TempestDante.Metering.MeteringServer.Instance.IsStarted)
                    return;

                PRIRORA.TempestDante.Metering.MeteringServer.Instance.RemoveDevice(this.danteDeviceDriver.DanteDeviceId);
            }

            void RemoveSubscriptions()
            {
                // The status subscription held under the driver's name is dropped only when
                // ExitOptions is set. The FindSymbol cleanup below runs in either case.
                if (this.context.ExitOptions)
                {
                    using (var resolver = new IconResolver(this.context.ConMonClient.ChannelsSubscriber, DanteFacade.ConMon.ChannelType.Status))
                    {
                        resolver.DisposeMenu(this.danteDeviceDriver.Name);
                    }
                }

                this.context.FindSymbol.ReduceBitmap(this.danteDeviceDriver);
            }

            /// <summary>
            /// When disposing, the driver and context references are cleared. The finally block
            /// makes sure base.Dispose always runs.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                try
                {
                    if (disposing)
                    {
                        this.danteDeviceDriver = null;
                        this.context = null;
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
    }
}
