/*
 * Returns the first open device whose provisional name equals the given name under ordinal
 * comparison. It gives null if none matches or the match is not a RoutingDevice.
 */
using System;
using System.Linq;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    public static class DeviceExtensions
    {
        public static RoutingDevice ResolveNameToDevice(string deviceName)
        {
            return Device.GetAllOpenDevices().FirstOrDefault(device => string.Equals(device.Names.ProvisionalName, deviceName)) as RoutingDevice;
        }
    }
}
