/*
 * An immutable pair of the devices host and the device's index on it. Both values are fixed by the
 * constructor and exposed through read-only properties.
 */
using PRIRORA.IODevice;
using System;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    public sealed class DeviceDriverConstructionArgs
    {
        private readonly IHostsDevices devicesHost;
        private readonly UInt16 indexOnHost;

        public DeviceDriverConstructionArgs( IHostsDevices devicesHost, UInt16 indexOnHost )
        {
            this.devicesHost = devicesHost;
            this.indexOnHost = indexOnHost;
        }

        public IHostsDevices DevicesHost => devicesHost;

        public UInt16 IndexOnHost => indexOnHost;
    }
}
