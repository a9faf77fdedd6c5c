/*
 * Keeps a table of address redirections and, while the table changes, copies or clears the
 * parameters of the domains involved. Each public member delegates to an EditorList and wraps the
 * call in the ReaderWriterLockSlim passed in: the write lock for adding or removing mappings, the
 * read lock for lookups. The constructor subscribes two handlers to the list's events. After a
 * mapping is accepted, the original domain's parameters are associated with the redirected domain.
 * After a mapping is removed, the redirected domain's parameters are cleared. RebuildStore and
 * AttachAssistant make the same changes without taking the lock.
 */
namespace SolraLor
{
    using PRIRORA.Severity;
    
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    /// <summary>
    /// Assists in domain name resolution in the context of a mapping between addresses.
    /// </summary>
    internal sealed partial class ComponentStack : IRedirectsDomains
    {
        /// <summary>
        /// Holds the mappings. Each instance builds its own EditorList, so a copied instance never
        /// shares its table with the source.
        /// </summary>
        private readonly EditorList sessionPosition;

        /// <summary>
        /// Supplied by the caller rather than created here, so several instances can share it and
        /// be serialized together.
        /// </summary>
        private readonly ReaderWriterLockSlim idInstance;

        /// <summary>
        /// Starts with no mappings. The given options are used to look up domains by address.
        /// </summary>
        public ComponentStack(NetworkOptions userDataAvailable, ReaderWriterLockSlim idInstance)
            : this(new EditorList(userDataAvailable), idInstance)
        {
        }

        /// <summary>
        /// Initializes a new instance based on a given instance.
        /// </summary>
        /// <param name="that">
        /// Another instance of the same class.
        /// </param>
        /// <param name="idInstance">
        /// Synchronization object to use for the new instance.
        /// </param>
        public ComponentStack(ComponentStack that, ReaderWriterLockSlim idInstance)
            : this(new EditorList(that.sessionPosition), idInstance)
        {
        }

        /// <summary>
        /// Every public constructor ends here, so the event handlers are attached exactly once for
        /// each EditorList this instance owns.
        /// </summary>
        private ComponentStack(EditorList sessionPosition, ReaderWriterLockSlim idInstance)
        {
            this.idInstance = idInstance;
            this.sessionPosition = sessionPosition;
            // Raised by EditorList.AttachContext only after a mapping has been accepted and
            // stored.
            this.sessionPosition.containerInstance += this.CloseConfig;
            // Raised when a mapping is removed, but only if both domains can still be looked up at
            // that moment.
            this.sessionPosition.nameHandle += this.DisableNode;
        }
    }

    partial class ComponentStack
    {
        internal static readonly SeverityTraceSource dataMap = Domain.dataMap;

        /// <summary>
        /// Adds every pair under one write lock and returns the addresses whose mapping failed.
        /// Pairs that succeed stay mapped even when others fail.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> modules)
        {
            idInstance.EnterWriteLock();

            try
            {
                return this.sessionPosition.CloseConfig(modules);
            }
            finally
            {
                idInstance.ExitWriteLock();
            }
        }
        
        /// <summary>
        /// Same as StartRedirection but takes no lock, so the caller is responsible for any
        /// synchronization.
        /// </summary>
        internal List<Address> RebuildStore(Dictionary<Address, Address> modules)
        {
            return sessionPosition.CloseConfig(modules);
        }

        /// <summary>
        /// Removes every mapping whose original or redirected address matches the given address
        /// through EqualsOrNests. Returns true if at least one mapping was removed.
        /// </summary>
        bool IRedirectsDomains.StopRedirection(Address address)
        {
            idInstance.EnterWriteLock();

            try
            {
                return this.sessionPosition.FindDockingPane(address);
            }
            finally
            {
                idInstance.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unlocked counterpart of StopRedirection.
        /// </summary>
        internal bool AttachAssistant(Address address)
        {
            return this.sessionPosition.FindDockingPane(address);
        }

        /// <summary>
        /// Returns the domain at the mapped target when the address is an original, otherwise the
        /// domain at the address itself.
        /// </summary>
        public Domain GetRedirectedDomain(Address address)
        {
            this.idInstance.EnterReadLock();

            try
            {
                return this.sessionPosition.DisableNode(address);
            }
            finally
            {
                this.idInstance.ExitReadLock();
            }
        }
        
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            this.idInstance.EnterReadLock();

            try
            {
                // Select is lazy, so ToArray must run inside the try block. Otherwise the lookups
                // would run after the read lock has been released.
                return addresses.Select(this.sessionPosition.DisableNode).ToArray();
            }
            finally
            {
                this.idInstance.ExitReadLock();
            }
        }

        public Domain GetOriginalDomain(Address address)
        {
            this.idInstance.EnterReadLock();

            try
            {
                // Reverse direction: a redirected address yields the domain at its original
                // address, and any other address yields its own domain.
                return this.sessionPosition.ChangeMethod(address);
            }
            finally
            {
                this.idInstance.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            this.idInstance.EnterReadLock();

            try
            {
                return addresses.Select(this.sessionPosition.ChangeMethod).ToArray();
            }
            finally
            {
                this.idInstance.ExitReadLock();
            }
        }

        /// <summary>
        /// Runs on every accepted mapping, so the redirected domain gains the original domain's
        /// parameter pairs.
        /// </summary>
        private static void DisconnectServer(Domain domain, Domain redirectedDomain)
        {
            dataMap.TraceEvent(
                TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", domain, redirectedDomain);
            
            var pairs = domain.UpdatePciture;
            // If the original domain has no pairs, the redirected domain is left unchanged.
            if (pairs != null)
            {
                redirectedDomain.AssociateParameters(pairs);
            }
        }

        /// <summary>
        /// Runs when a mapping is removed and clears every parameter on the domain, not only those
        /// copied from the original.
        /// </summary>
        private static void AttachContext(Domain domain)
        {
            dataMap.TraceEvent(
                TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);

            domain.ClearParameters();
        }

        private void CloseConfig(object sender, MappingEventArgs args)
        {
            var domain = args.First;
            var redirectedDomain = args.Second;

            DisconnectServer(domain, redirectedDomain);
        }

        private void DisableNode(object sender, MappingEventArgs args)
        {
            // Only the redirected domain is touched; the original domain keeps its parameters.
            var redirectedDomain = args.Second;

            AttachContext(redirectedDomain);
        }
    }
}
