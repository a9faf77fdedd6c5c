/*
 * Connects one Dante device driver to the RedNet ConMon protocol. Whether the device speaks the
 * protocol is read once from its device specification attribute, and that flag gates every
 * operation. DeleteActivator builds the ConMon device through the gateway and wires the driver in
 * as its message processor; DisableDomain then asks that device for its state.
 */
using PRIRORA.TempestDante.IODevice.Construction;

using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.UtilsLib;


namespace PRIRORA.TempestDante.IODevice
{
    public class RedNetConMonDeviceHost : ConMonDeviceHost
    {
        public RedNetConMonDeviceHost(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            m_deviceDriver = deviceDriver;
            m_enableConMon = ResolveBitmap(m_deviceDriver);
        }

        private static bool ResolveBitmap(DanteDeviceDriver device)
        {
            PriroraAssert.Assert(device != null);

            return DeviceSpecificationAttribute.GetValue<bool>(device, x => x.ImplementsRedNetConMonProtocol);
        }

        public override ConMonDevice ConMonDevice => m_conMonDevice;

        public override bool DeviceImplementsConMonProtocol => m_enableConMon;

        internal override bool DeleteActivator(ConMonMessagingGateway gateway, Client selectedClient)
        {
            PriroraAssert.Assert(gateway != null);
            PriroraAssert.Assert(selectedClient != null);

            if (!DeviceImplementsConMonProtocol) return false;

            var arguments = new DeviceConstructionArguments(m_deviceDriver.Name, selectedClient, m_deviceDriver);

            var deviceId = m_deviceDriver.DanteDeviceId;

            // A known DanteDeviceId means the device is online and is built from that id;
            // otherwise an offline device is built from the construction arguments alone.
            ConMonDevice conMonDevice = ((deviceId != null)
                ? gateway.BuildOnlineDevice(deviceId, arguments)
                : gateway.BuildOfflineDevice(arguments));

            // The field is null if the gateway returns another ConMonDevice type, and the method
            // still returns true.
            m_conMonDevice = conMonDevice as RedNetConMonDevice;

            // A driver that does not implement IMessageProcessor is passed as null.
            m_conMonDevice?.SetMessageProcessor(m_deviceDriver as IMessageProcessor);

            return true;
        }

        internal override void DisableDomain()
        {
            if (!DeviceImplementsConMonProtocol) return;

            // Relies on DeleteActivator having set m_conMonDevice first.
            m_conMonDevice.RequestDeviceState();
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    m_deviceDriver = null;
                    m_conMonDevice = null;
                }
            }
            finally
            {
                // Placed in finally, so base disposal always runs.
                base.Dispose(canDisposeManagedResources);
            }
        }

        private DanteDeviceDriver m_deviceDriver;

        public RedNetConMonDevice m_conMonDevice;

        private readonly bool m_enableConMon;
    }
}
