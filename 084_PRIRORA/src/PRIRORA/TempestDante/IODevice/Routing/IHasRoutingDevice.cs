/*
 * Exposes a RoutingDevice along with a RoutingDeviceChanged event for subscribers.
 */
using PRIRORA.DanteDotNet.Routing;
using System;

namespace PRIRORA.TempestDante.IODevice.Routing
{
    public interface IHasRoutingDevice
    {
        RoutingDevice RoutingDevice { get; }

        event EventHandler RoutingDeviceChanged;
    }
}
