/*
 * Carries the IP address of a disconnect through an event, as a read-write property.
 */
using System;

namespace PRIRORA.NetworkAuthentication
{
    public class DisconnectEventArgs : EventArgs
    {
        private String m_IpAddress;
        public String IpAddress
        {
            get { return m_IpAddress; }
            set { m_IpAddress = value; }
        }

    }
}
