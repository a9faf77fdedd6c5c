/*
 * Event payload carrying a single Redundancy value, which is set once by the constructor.
 */
using System;

using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IODevice
{
    public class RedundancyEventArgs : EventArgs
    {
        public RedundancyEventArgs(Redundancy redundancy) => Redundancy = redundancy;

        public Redundancy Redundancy { get; private set; }
    }
}
