using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor.Snapshotting {
    /// <summary>
    /// Represents a host which has been loaded from a SolraLor snapshot.
    /// </summary>
    public class SnapshottedHost {
        private Host host, registeredHost;
        private bool isNewAlias;

        public SnapshottedHost() { }

        /// <summary>
        /// The original host from the snapshotted data.
        /// </summary>
        public Host Host {
            get => host;
            internal set => host = value;
        }

        /// <summary>
        /// Gets the resolved host - this is the host that exists in the current system environment.
        /// </summary>
        /// <remarks>
        /// The original host, if resolved, would be the same host but with a different HostID
        /// and, possibly, DeviceID.
        /// </remarks>
        public Host RegisteredHost {
            get => registeredHost;
            private set => registeredHost = value;
        }

        /// <summary>
        /// Gets the DeviceID of the resolved host.
        /// </summary>
        public DeviceID RegisteredDeviceId => RegisteredHost?.DeviceID ?? DeviceID.Default;

        /// <summary>
        /// Gets the HostID of the resolved host.
        /// </summary>
        public HostID RegisteredHostId => RegisteredHost?.Address.HostID ?? HostID.Default;

        /// <summary>
        /// Indicates whether this host was resolved by discovering a non-resolved original host through its alias (e.g. using IP addresses).
        /// </summary>
        /// <remarks>
        /// If an original host matched exactly an existing host already present in the system, this would be false.
        /// </remarks>
        public bool IsNewAlias {
            get => isNewAlias;
            internal set => isNewAlias = value;
        }

        /// <summary>
        /// Gets whether this host has been resolved (e.g. to an existing local or remote host object).
        /// </summary>
        /// <remarks>An unresolved host will return false.</remarks>
        public bool IsResolved => RegisteredHost != null;

        /// <summary>
        /// Builds a deep clone of the original host.
        /// </summary>
        public Host BuildCloneOfHost() {
            // Throws if Host is null; callers such as ToClonedHostsMap filter those out first.
            return (Host) Host.DeepClone();
        }

        /// <summary>
        /// The only way to resolve a host; passing null makes it unresolved again.
        /// </summary>
        internal void SetRegisteredHost(Host resolvedHost) {
            RegisteredHost = resolvedHost;
        }
    }
}
