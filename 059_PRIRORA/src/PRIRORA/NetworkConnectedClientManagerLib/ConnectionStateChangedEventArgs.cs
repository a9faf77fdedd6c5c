using System;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// Immutable result passed with ConnectionStateHasChanged. Connected is the new state. Faulted
    /// is true when the client reported a fault or close since the previous event. ToString feeds
    /// the verbose trace.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        private bool faulted;
        private bool connected;

        public ConnectionStateChangedEventArgs( bool connected, bool faulted )
        {
            Connected = connected;
            Faulted = faulted;
        }

        public bool Connected
        {
            get { return connected; }
            private set { connected = value; }
        }

        public bool Faulted
        {
            get { return faulted; }
            private set { faulted = value; }
        }

        public override string ToString()
        {
            return string.Format( "Connected: {0} Faulted {1}", Connected, Faulted );
        }
    }
}
