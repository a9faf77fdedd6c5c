using System;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// A class that manages a mapping of <see cref="Domain"/>s.
    /// </summary>
    internal sealed class WindowManagerDatabaseEditor : IRegistersAffinities
    {
        /// <summary>
        /// Each instance owns its own mappings: the constructors always build a new
        /// WindowSettingsDatabaseEditor, so changes here never reach another instance's map.
        /// </summary>
        private readonly WindowSettingsDatabaseEditor mappings;
        private readonly ReaderWriterLockSlim rwLock;
        #region Constructors
        /// <summary>
        /// Create a new <see cref="WindowManagerDatabaseEditor"/> instance.
        /// </summary>
        /// <param name="domainsManager">The manager from which the mapped <see cref="Domain"/>s are obtained.</param>
        /// <param name="lockSlim">The lock that guards the mappings.</param>
        public WindowManagerDatabaseEditor(FormInvokerDatabaseEditor domainsManager, ReaderWriterLockSlim lockSlim) : this(new WindowSettingsDatabaseEditor(domainsManager), lockSlim)
        {
        }

        /// <summary>
        /// Starts from a copy of the dictionaries of domainMap, so later links and unlinks on
        /// either instance stay independent; domains still come from domainsManager.
        /// </summary>
        public WindowManagerDatabaseEditor(FormInvokerDatabaseEditor domainsManager, ReaderWriterLockSlim lockSlim, WindowManagerDatabaseEditor domainMap) : this(new WindowSettingsDatabaseEditor(domainsManager, domainMap.mappings), lockSlim)
        {
        }

        /// <summary>
        /// Create a new <see cref="WindowManagerDatabaseEditor"/> instance.
        /// </summary>
        /// <param name="mappings">The mappings to manage.</param>
        /// <param name="lockSlim">The lock that guards the mappings.</param>
        private WindowManagerDatabaseEditor(WindowSettingsDatabaseEditor mappings, ReaderWriterLockSlim lockSlim)
        {
            this.rwLock = lockSlim;
            this.mappings = mappings;

            // Subscribed once per instance and never removed, so the mappings keep a reference to
            // this object for as long as they live.
            this.mappings.variableHandle += HandleMapped;
            this.mappings.idAvailable += HandleUnmapped;
        }
        #endregion

        #region IRegistersAffinities
        bool IRegistersAffinities.Register(Address address, Address affinityAddress)
        {
            // The write lock covers the whole check-then-add in the mappings, so two callers
            // cannot link the same address at once.
            rwLock.EnterWriteLock();
            try
            {
                // Returns false, with nothing changed, when either address is unknown or either
                // one already takes part in a link.
                return SortStream(address, affinityAddress);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }

        }
        /// <summary>
        /// Takes no lock; callers must already hold the write lock of rwLock.
        /// </summary>
        internal bool SortStream(Address address, Address affinityAddress)
        {
            return mappings.DisconnectStub(address, affinityAddress);
        }

        bool IRegistersAffinities.Deregister(Address address)
        {
            rwLock.EnterWriteLock();
            try
            {
                // Removes the link whether address is the first or the second member of the pair.
                return DisconnectStub(address);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Takes no lock; callers must already hold the write lock of rwLock.
        /// </summary>
        internal bool DisconnectStub(Address address)
        {
            return mappings.DisconnectToolbox(address);
        }

        /// <summary>
        /// Lookup the domain of the specified <paramref name="address"/>.
        /// </summary>
        /// <param name="address">The <see cref="Address"/> to lookup.</param>
        /// <returns>The <see cref="Domain"/> of <paramref name="address"/>.</returns>
        public Domain Lookup(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                // A domain equal to the queried address means the forward side has no link, so the
                // reverse side is tried next.
                Domain domain = mappings.ExtractBuilder(address);
                if (domain != null && domain.Address != address)
                    return domain;

                // The reverse side handles an address used as the second member of a link, so
                // lookup works from either end.
                domain = mappings.CloneQueue(address);
                if (domain != null && domain.Address != address)
                    return domain;

                // Null when the address is not linked in either direction, even if the domain
                // itself is registered.
                return null;
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }
        #endregion

        /// <summary>
        /// Indicate that a registration request has been successfully handled.
        /// </summary>
        public event EventHandler<MappingEventArgs> RegisteredAffinity;
        private void OnRegisteredAffinity(MappingEventArgs e)
        {
            // Copied to a local first so a handler removed on another thread between the null
            // check and the call cannot cause a null reference.
            EventHandler<MappingEventArgs> handler = RegisteredAffinity;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Indicate that a deregistration request has been successfully handled.
        /// </summary>
        public event EventHandler<MappingEventArgs> DeregisteredAffinity;
        private void OnDeregisteredAffinity(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> handler = DeregisteredAffinity;
            if (handler != null)
                handler(this, e);
        }

        private void HandleMapped(object sender, MappingEventArgs e)
        {
            // Raised from inside the write lock held by Register, so handlers must not take rwLock
            // again.
            OnRegisteredAffinity(e);
        }
        private void HandleUnmapped(object sender, MappingEventArgs e)
        {
            // Raised from inside the write lock held by Deregister, so handlers must not take
            // rwLock again.
            OnDeregisteredAffinity(e);
        }
    }
}
