/*
 * Event arguments carrying one device driver. It is fixed at construction and can be read but not
 * replaced by handlers.
 */
using System;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public class NameClashEventArgs : EventArgs
    {
        private DeviceDriverBase target;

        public NameClashEventArgs( DeviceDriverBase target )
        {
           Target = target;
        }

        public DeviceDriverBase Target
        {
            get { return target; }
            private set { target = value; }
        }
    }
}
