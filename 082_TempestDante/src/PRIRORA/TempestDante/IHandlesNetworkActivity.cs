/*
 * Declares the callbacks for a network node being detected, modified or removed, and for a change
 * in a device's network status.
 */
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;

namespace PRIRORA.TempestDante
{
    public interface IHandlesNetworkActivity
    {
        void ProcessNodeDetected(NetworkNode node);

        void ProcessNodeModified(NetworkNode node);

        void ProcessNodeRemoved(NetworkNode node);

        void ProcessDeviceNetworkStatusChanged(Device device, DeviceNetworkStatus deviceNetworkStatus);
    }
}
