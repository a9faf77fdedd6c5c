/*
 * Detaches a Dante device driver from network services before it is destroyed. GenerateAspect
 * creates a short-lived Disintegrator for each driver, which removes the device from ConMon, then
 * from the metering server, then cancels its transmit channel subscription. The Disintegrator is
 * disposed afterwards, which drops its references. The shared PaneQueue supplies the ConMon client
 * for the unsubscribe step.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ActivitySerializer
    {
        [ImportingConstructor]
        private ActivitySerializer(PaneQueue conMonClientProvider)
        {
            this.conMonClientProvider = conMonClientProvider;
        }
        private readonly PaneQueue conMonClientProvider;

        private static readonly SeverityTraceSource traceSource = new("TempestDante.IODevice.Destruction.DeviceDriverDisintegrator", SourceLevels.Information);

        public void GenerateAspect(DanteDeviceDriver deviceDriver)
        {
            // The using block disposes the Disintegrator even when a step throws, and the
            // exception then reaches the caller.
            using (var disintegrator = new Disintegrator(deviceDriver, conMonClientProvider))
            {
                disintegrator.Disintegrate();
            }
        }

        private sealed class Disintegrator : DisposableObject
        {
            public Disintegrator(DanteDeviceDriver deviceDriver, PaneQueue conMonClientProvider)
            {
                this.deviceDriver = deviceDriver;
                this.conMonClientProvider = conMonClientProvider;
            }
            private DanteDeviceDriver deviceDriver;
            private PaneQueue conMonClientProvider;

            public void Disintegrate()
            {
                // Only the ConMon step catches exceptions. A throw from the metering or
                // unsubscribe step stops the steps that follow it.
                RemoveFromConMon();
                RemoveFromMeteringServer();
                UnsubscribeFromDeviceChannels();
            }

            private void RemoveFromConMon()
            {
                // Skips only when a ConMon host exists and reports false. With a null
                // ConMonDeviceHost the comparison is null == false, which is false, so execution
                // continues, conMonDevice comes out null, and the error below is logged.
                if (deviceDriver.ConMonDeviceHost?.DeviceImplementsConMonProtocol == false)
                {
                    return;
                }

                ConMonDevice conMonDevice = deviceDriver.ConMonDeviceHost?.ConMonDevice;
                if (conMonDevice == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Device undergoing disintegration implements the ConMon protocol but has no ConMon Device object ({0}).", deviceDriver);
                    return;
                }

                // A missing gateway makes the comparison false, so no warning is logged; only an
                // explicit failure or a throw from RemoveDevice is reported, and teardown continues.
                try
                {
                    // A missing gateway makes the comparison false, so no warning is logged.
                    if (deviceDriver.ConMonMessagingGateway?.RemoveDevice(conMonDevice) == false )
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0, "DisintegrateDevice({0}): Failed to disintegrate device.", deviceDriver);
                    }
                }
                catch (System.Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "DisintegrateDevice({0}): Failed to disintegrate device: {1}", deviceDriver, e);
                }
            }
            private void RemoveFromMeteringServer()
            {
                // Skips the step while the metering server is not started.
                if (!MeteringServer.Instance.IsStarted)
                {
                    return;
                }

                MeteringServer.Instance.RemoveDevice(deviceDriver.DanteDeviceId);
            }

            private void UnsubscribeFromDeviceChannels()
            {
                // Unsubscribes by transmit channel type and device name, and only when the
                // provider's SortEditor flag is set.
                if (conMonClientProvider.SortEditor)
                {
                    conMonClientProvider.ConMonClient.DeviceChannelSubscriber.Unsubscribe(new(ChannelType.Transmit, deviceDriver.Name));
                }
            }

            /// <summary>
            /// Clears the fields when disposing managed resources. base.Dispose runs in finally so
            /// it happens even if clearing fails.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
                        conMonClientProvider = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }
    }
}
