using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A factory of device drivers: the driver type for each classification it supports, and the
    /// call that builds one on a host.
    /// </summary>
    public interface ICreatesDeviceDrivers
    {
        Dictionary<Classification, Type> SupportedClassifications { get; }

        DeviceDriverBase CreateDeviceDriver(Type deviceDriverType, IHostsDevices host, int indexOnHost);
    }
}
