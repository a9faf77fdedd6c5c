namespace SolraLor {
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Parameters;
    using PRIRORA.Severity;
    using Domains = PRIRORA.SolraLor.Domains;

    /// <summary>
    /// This class emulates a redirection of <see cref="Domains.Domain"/>s.
    /// </summary>
    /// <see cref="Domains.IRedirectsDomains"/>
    internal sealed class RedirectionEmulator : IRedirectsDomains {
        /// <summary>
        /// Shares its trace source with the redirection map, so both write to the same log.
        /// </summary>
        internal static readonly SeverityTraceSource trace = Domains.Domain.uriTokenAndsyncObjectLength;

        private readonly DomainRedirectionMap map;
        private readonly ReaderWriterLockSlim syncLock;

        /// <summary>
        /// Constructs a new instance of <see cref="RedirectionEmulator"/>.
        /// </summary>
        /// <param name="domains">The <see cref="IContainsDomains"/> to emulate redirection in. This <see cref="IContainsDomains"/> must not have the method <see cref="IRedirectsDomains.StartRedirection"/> be called until after this constructor has returned.</param>
        /// <param name="syncLock">The thread synchronization object for multi-threaded access.</param>
        public RedirectionEmulator(IContainsDomains domains, ReaderWriterLockSlim syncLock) : this(new DomainRedirectionMap(domains), syncLock) {}

        /// <summary>
        /// Constructs a new instance of <see cref="RedirectionEmulator"/>.
        /// </summary>
        /// <param name="domains">The <see cref="IContainsDomains"/> to emulate redirection in.</param>
        /// <param name="syncLock">The thread synchronization object for multi-threaded access.</param>
        /// <param name="copyFrom">A <see cref="RedirectionEmulator"/> to copy the state of.</param>
        public RedirectionEmulator(IContainsDomains domains, ReaderWriterLockSlim syncLock, RedirectionEmulator copyFrom) : this(new DomainRedirectionMap(domains, copyFrom.map), syncLock) {}

        private RedirectionEmulator(DomainRedirectionMap map, ReaderWriterLockSlim syncLock) {
            this.syncLock = syncLock;
            this.map = map;

            // These subscriptions make every map change copy or clear parameters, including
            // changes made through the Unlocked methods and those raised while a write lock is
            // held.
            this.map.Mapped += this.OnMapped;
            this.map.Unmapped += this.OnUnmapped;
        }

        /// <summary>
        /// The write lock is held across the whole batch, so readers never see some redirects of
        /// one request open and others not yet opened.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirects) {
            this.syncLock.EnterWriteLock();
            try {
                return this.map.MapAll(redirects);
            } finally {
                this.syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// No locking here; the caller must already hold the write lock on syncLock, otherwise map
        /// updates can race with readers.
        /// </summary>
        internal List<Address> StartRedirectionUnlocked(Dictionary<Address, Address> redirects) {
            return this.map.MapAll(redirects);
        }

        bool IRedirectsDomains.StopRedirection(Address address) {
            this.syncLock.EnterWriteLock();
            try {
                return this.map.Unmap(address);
            } finally {
                this.syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// As with StartRedirectionUnlocked, the caller must already hold the write lock.
        /// </summary>
        internal bool StopRedirectionUnlocked(Address address) {
            return this.map.Unmap(address);
        }

        /// <summary>
        /// Returns the redirected <see cref="Domain"/> registered by <paramref name="address"/>.
        /// </summary>
        /// <param name="address">The <see cref="Address"/> to find the redirected <see cref="Domain"/> of.</param>
        /// <returns>The redirected <see cref="Domain"/> or the original <see cref="Domain"/>.</returns>
        public Domains.Domain GetRedirectedDomain(Address address) {
            this.syncLock.EnterReadLock();
            try {
                return this.map.GetRedirected(address);
            } finally {
                this.syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the redirected <see cref="Domain"/>s registered by <paramref name="addresses"/>.
        /// </summary>
        /// <param name="addresses">The <see cref="Address"/>es to find the redirected <see cref="Domain"/> of.</param>
        /// <returns>The redirected <see cref="Domain"/>s or their original <see cref="Domain"/>.</returns>
        public Domains.Domain[] GetRedirectedDomains(IEnumerable<Address> addresses) {
            this.syncLock.EnterReadLock();
            try {
                // ToArray runs inside the read lock; returning the lazy query would evaluate it
                // after the lock is released.
                return addresses.Select(this.map.GetRedirected).ToArray();
            } finally {
                this.syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the original <see cref="Domain"/> registered by <paramref name="address"/>.
        /// </summary>
        /// <param name="address">The <see cref="Address"/> to find the original <see cref="Domain"/> of.</param>
        /// <returns>The original <see cref="Domain"/> or the redirected <see cref="Domain"/>.</returns>
        public Domains.Domain GetOriginalDomain(Address address) {
            this.syncLock.EnterReadLock();
            try {
                return this.map.GetOriginal(address);
            } finally {
                this.syncLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the original <see cref="Domain"/>s registered by <paramref name="addresses"/>.
        /// </summary>
        /// <param name="addresses">The <see cref="Address"/>es to find the original <see cref="Domain"/> of.</param>
        /// <returns>The original <see cref="Domain"/>s or their original <see cref="Domain"/>.</returns>
        public Domains.Domain[] GetOriginalDomains(IEnumerable<Address> addresses) {
            this.syncLock.EnterReadLock();
            try {
                return addresses.Select(this.map.GetOriginal).ToArray();
            } finally {
                this.syncLock.ExitReadLock();
            }
        }
            
        internal Dictionary<Address, Address> GetRedirections() {
            this.syncLock.EnterReadLock();
            try {
                return this.map.Mappings;
            } finally {
                this.syncLock.ExitReadLock();
            }
        }

        private static void ConfigureRedirection(Domains.Domain from, Domains.Domain to) {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", from, to);
            // Parameters go from the original domain onto the redirected one; a null array leaves
            // the target's parameters as they are.
            Parameter[] parameters = from.CheckTextFileAndAddCommand;
            if(parameters != null) {
                to.AssociateParameters(parameters);
            }
        }

        private static void DeconfigureRedirection(Domains.Domain domain) {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);
            domain.ClearParameters();
        }

        private void OnMapped(object sender, MappingEventArgs args) {
            Domains.Domain from = args.First;
            Domains.Domain to = args.Second;
            RedirectionEmulator.ConfigureRedirection(from, to);
        }

        private void OnUnmapped(object sender, MappingEventArgs args) {
            // Only the redirected domain is cleared, undoing what ConfigureRedirection added; the
            // original keeps its parameters.
            RedirectionEmulator.DeconfigureRedirection(args.Second);
        }
    }
}
