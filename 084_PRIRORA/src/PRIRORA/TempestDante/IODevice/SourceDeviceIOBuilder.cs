/*
 * Builds a slot's device IOs from a set count, but only when the profile's IO style is Source;
 * subclasses create each IO in BuildOne.
 */
using System;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice
{
    public abstract class SourceDeviceIOBuilder<TDeviceIO> : DeviceIOBuilder where TDeviceIO : DeviceIO
    {
        private ushort count;

        public ushort Count
        {
            get { return count; }
            set { count = value; }
        }

        public sealed override DeviceIO[] BuildDeviceIO(SolraLor.IoFamilyProfile ioFamilyProfile)
        {
            // Any other IO style gives an empty array, not null.
            if (ioFamilyProfile.IoStyle == NetworkTypes.RoutingAssignerArgs.IoStyle.Source)
            {
                // Numbering is one-based: with Count 3, BuildOne gets 1, 2 and 3, while Count 0
                // gives an empty array.
                return Enumerable.Range(1, Count).Select(indexAdjustsableForOneBasedIosWithoutHardware => BuildOne(ioFamilyProfile.Slot, indexAdjustsableForOneBasedIosWithoutHardware))
                    .Cast<DeviceIO>().ToArray();
            }
            else return new DeviceIO[0];
        }
        protected abstract TDeviceIO BuildOne(Slot slot, int number);
    }
}
