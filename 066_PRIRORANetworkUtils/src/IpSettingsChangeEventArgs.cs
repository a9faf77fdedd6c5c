/*
 * Carries one IpSettings value to event handlers; NewIpSettings keeps its default after
 * construction until the sender assigns it.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Event data carrying changed IP settings.
    /// </summary>
    public class IpSettingsChangeEventArgs : EventArgs
    {
        private IpSettings _ipSettings;

        public IpSettingsChangeEventArgs()
        {
        }

        public IpSettings NewIpSettings
        {
            get { return _ipSettings; }
            set { _ipSettings = value; }
        }
    }
}
