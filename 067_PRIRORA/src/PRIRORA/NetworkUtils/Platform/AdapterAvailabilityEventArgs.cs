using System;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Simple little user event class for dealing adapter availability
    /// </summary>
    public class AdapterAvailabilityEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor, so every handler of one event sees the same value.
        /// </summary>
        private readonly bool adapterAvailable;

        /// <summary>
        /// Simple constructor for storing detail of adapter availability
        /// </summary>
        /// <param name="adapterAvailable"></param>
        public AdapterAvailabilityEventArgs(bool adapterAvailable)
        {
            this.adapterAvailable = adapterAvailable;
        }

        /// <summary>
        /// gets if the adapter is available
        /// </summary>
        public bool AdapterAvailable
        {
            get { return adapterAvailable; }
        }
    }
}
