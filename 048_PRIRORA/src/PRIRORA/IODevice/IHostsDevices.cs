using System;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A host of device drivers (a network service that discovers devices): it attaches them at
    /// their index, names them, and reports the classifications it supports and its network status.
    /// </summary>
    public interface IHostsDevices
    {
        string BuildDeviceName(DeviceDriverBase deviceDriver);

        NetworkStatus NetworkStatus { get; }

        event EventHandler NetworkStatusChanged;

        IEnumerable<Classification> SupportedClassifications { get; }

        event EventHandler<DeviceClassificationsEventArgs> SupportedClassificationsChanged;

        DeviceCollection HostedDevices { get; }

        DeviceCollection ConflictingDevices { get; }

        bool AttachDevice(DeviceDriverBase newDevice);

        DeviceDriverBase GetDeviceAtIndex(int index);
    }
}
