/*
 * Takes an SdpDevice into routing, and updates its routing data with a node network status.
 */
using PRIRORA.DanteDotNet.Browsing;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IIntegratesSdpDevicesIntoRouting
    {
        void IntegrateIntoRouting(SdpDevice sdpDevice);

        void UpdateRoutingData(SdpDevice sdpDevice, NodeNetworkStatus nodeNetworkStatus);
    }
}
