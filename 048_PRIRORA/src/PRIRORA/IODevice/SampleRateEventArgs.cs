using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Event arguments carrying a sample rate.
    /// </summary>
    public class SampleRateEventArgs : EventArgs
    {
        /// <summary>
        /// Sample rate being used by an IODevice.
        /// </summary>
        private readonly SampleRate sampleRate;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SampleRateEventArgs( SampleRate sampleRate )
        {
            // The value is stored once and cannot be changed afterwards.
            this.sampleRate = sampleRate;
        }

        /// <summary>
        /// Access to the sample rate value provided in the constructor.
        /// </summary>
        public SampleRate SampleRate
        {
            get { return sampleRate; }
        }
    }
}
