using System;

namespace PRIRORA.DanteDotNet.Routing
{

    // Custom EventArgs class for RoutingDevice related events.
    public class RoutingDeviceEventArgs : EventArgs
    {
        #region Public Members

        // Public constructor
        public RoutingDeviceEventArgs(RoutingDevice routingDevice)
        {
            // A null device is stored as given and not checked.
            m_routingDevice = routingDevice;
        }

        // Provides new information retrieved from the device
        public RoutingDevice RoutingDevice => m_routingDevice;

        #endregion

        #region Private Members

        private readonly RoutingDevice m_routingDevice;

        #endregion
    }
}
