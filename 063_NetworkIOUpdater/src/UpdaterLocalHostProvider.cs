using System;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.IODevice;


namespace NetworkIOUpdater
{
    /// <summary>
    /// Provides <see cref="Host"/> decoding for this host.
    /// </summary>
    public class UpdaterLocalHostProvider : IProvidesLocalHost
    {
        public UpdaterLocalHostProvider()
        {
            // A fresh GroupingID is created per instance. Code that compares grouping ids
            // therefore sees this host as separate from any other group.
            m_hostGroupingId = new GroupingID();
            // The host name, device id and classification are fixed strings, so every running
            // updater presents the same identity.
            m_localHost = new Host("Updater", new DeviceID("None"),
                                new Classification(
                                    "Network I/O Updater"));
        }

        #region IProvidesLocalHost Members

        /// <summary>
        /// Returns a specific Host to indicate this is the host.
        /// </summary>
        public Host LocalHost
        {
            get { return m_localHost; }
        }
        /// <summary>
        /// Return a GroupingID chosen to show this host and its network can not
        /// be seen by the main Tempest Console / Device OEM networks and
        /// neither of them can see us.
        /// </summary>
        public GroupingID HostGroupingId
        {
            get { return m_hostGroupingId; }
        }

        private readonly Host m_localHost;
        private readonly GroupingID m_hostGroupingId;
        #endregion
    }
}
