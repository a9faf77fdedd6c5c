/*
 * Event data carrying the local information endpoint string, set once by the constructor and
 * read-only to consumers.
 */
using System;


namespace PRIRORA.NetworkDatabaseLib
{
    public class NowDiscoverableEventArgs : EventArgs
    {
        private string localInformationEndpoint;

        public NowDiscoverableEventArgs(string localInformationEndpoint)
        {
            this.LocalInformationEndpoint = localInformationEndpoint;
        }


        public string LocalInformationEndpoint
        {
            get => localInformationEndpoint;
            private set => localInformationEndpoint = value;
        }
    }
}
