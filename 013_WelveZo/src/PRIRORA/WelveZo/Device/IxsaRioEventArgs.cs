using System;
using PRIRORA.WelveZo.Device;
using EventArgs = System.EventArgs;

namespace PRIRORA.WelveZo.Device
{

    /// <summary>
    /// Define the EventArgs for the Getter/Setter class <see cref="IxsaRio"/>
    /// </summary>
    public class IxsaRioEventArgs : EventArgs
    {
        /// <summary>
        /// Expose the device which generated the event
        /// </summary>
        private readonly IxsaRio ixsaRio;

        /// <summary>
        /// A null device is stored as given; no check is made here.
        /// </summary>
        public IxsaRioEventArgs(IxsaRio ixsaRio)
        {
            this.ixsaRio = ixsaRio;
        }

        /// <summary>
        /// Gets the {@link IxsaRio} on which this event was fired
        /// </summary>
        public IxsaRio IxsaRio
        {
            get { return ixsaRio; }
        }
    }
}
