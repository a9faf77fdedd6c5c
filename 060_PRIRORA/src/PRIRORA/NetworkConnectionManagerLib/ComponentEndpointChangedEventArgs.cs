/*
 * Event data carrying one network component type in a plain read-write property, with no
 * validation on set.
 */
using System;

namespace PRIRORA.NetworkConnectionManagerLib
{
    public class ComponentEndpointChangedEventArgs : EventArgs
    {
        private NetworkDatabaseLib.NetworkComponentType component;

        public NetworkDatabaseLib.NetworkComponentType Component
        {
            get { return this.component; }
            set { this.component = value; }
        }

    }
}
