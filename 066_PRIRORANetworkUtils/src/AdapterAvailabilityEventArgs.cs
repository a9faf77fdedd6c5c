/*
 * Event data carrying one read-only flag that reports whether a network adapter is available.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    public class AdapterAvailabilityEventArgs : EventArgs
    {
        private readonly bool adapterAvailable;
        public AdapterAvailabilityEventArgs(bool adapterAvailable)
        {
            this.adapterAvailable = adapterAvailable;
        }
        public bool AdapterAvailable { get { return adapterAvailable; } }
    }
}
