using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SolraLor.Parameters;
using System.Threading;

namespace SolraLor
{
    /// <summary>
    /// Wraps AssistantService in a ReaderWriterLockSlim that the caller supplies. Lookups take the
    /// read lock and mapping changes take the write lock.
    /// </summary>
    internal sealed class ReferenceAttribute : IRedirectsDomains
    {
        #region Simple trace source for the entire calls
        internal static readonly SeverityTraceSource DefaultSeverityTraceSource = Domain.DefaultSeverityTraceSource;
        #endregion Simple trace source for the entire calls

        
        /// <summary>
        /// Backing the actual Redirector object
        /// </summary>
        private readonly AssistantService _redirector;

        /// <summary>
        /// The lock object, to ensure thread safety.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock;

        

        /// <summary>
        /// Initialise the domain with an initial collection of registered domains.
        /// </summary>
        /// <param name="activeDomains">The object to resolve domains from addresses.</param>
        /// <param name="lck">The lock object to provide the ReadWriterLockSlim.</param>
        public ReferenceAttribute(ActionLoader activeDomains, ReaderWriterLockSlim lck)
            : this(new AssistantService(activeDomains), lck)
        {

        }

        /// <summary>
        /// Copy-construct from another instance.
        /// </summary>
        /// <param name="original">The instance to copy from.</param>
        /// <param name="lck">The replacement lock.</param>
        public ReferenceAttribute(ReferenceAttribute original, ReaderWriterLockSlim lck) : this(new AssistantService(original._redirector), lck) { }
        /// <summary>
        /// Private constructor used by the public constructors.
        /// </summary>
        /// <param name="redirector">The redirector to use in this instance.</param>
        /// <param name="lck">The lock object to provide the ReadWriterLockSlim.</param>
        private ReferenceAttribute(AssistantService redirector, ReaderWriterLockSlim lck)
        {
            // The lock is supplied from outside, so it can be shared with other objects that guard
            // the same domains.
            _lock = lck;
            _redirector = redirector;
            // Subscribing here makes every added or removed mapping update the parameters of the
            // domains involved, whichever entry point made the change.
            _redirector.DomainRedirected += redirector__DomainRedirected;
            _redirector.DomainUnredirected += redirector__DomainUnredirected;
        }

        /// <summary>
        /// Start a redirection of domains.
        /// </summary>
        /// <param name="mapping">The Domain mapping from left to right.</param>
        /// <returns>A collection of the source addresses that could not be mapped.</returns>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> mapping)
        {
            // The whole batch runs under one write lock, so readers never see only part of a batch
            // applied. The event handlers also run while this lock is held.
            _lock.EnterWriteLock();
            try
            {
                return _redirector.AddMappings(mapping);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock. The caller must already hold the write lock on the shared lock.
        /// </summary>
        internal List<Address> AddMappings(Dictionary<Address, Address> mappings)
        {
            return _redirector.AddMappings(mappings);
        }

        /// <summary>
        /// Stop a redirection of a domain or all domains.
        /// </summary>
        /// <param name="address">The address of the destination domain to stop redirecting. This could be nested domain.</param>
        /// <returns>A boolean value whether the operation is successful.</returns>
        bool IRedirectsDomains.StopRedirection(Address address)
        {
            // Write lock, because RemoveMapping changes both tables and raises events.
            _lock.EnterWriteLock();
            try
            {
                return _redirector.RemoveMapping(address);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Takes no lock. The caller must already hold the write lock.
        /// </summary>
        internal bool RemoveMapping(Address address)
        {
            return _redirector.RemoveMapping(address);
        }

        /// <summary>
        /// Gets a domain which has the given address.
        /// </summary>
        /// <param name="address">The address to query of Domain</param>
        /// <returns>The (redirected) domain.</returns>
        public Domain GetRedirectedDomain(Address address)
        {
            _lock.EnterReadLock();
            try
            {
                return _redirector.GetDomain(address);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets an array of domains which have the given address.
        /// </summary>
        /// <param name="addresses">The addresses to query of Domain</param>
        /// <returns>The (redirected) domains.</returns>
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            _lock.EnterReadLock();
            try
            {
                // Every address is resolved under one read lock, so the whole array reflects a
                // single state of the mappings. Entries can be null for unknown addresses.
                return addresses.Select(_redirector.GetDomain).ToArray();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets the original domain of which the given address is the redirection target.
        /// </summary>
        /// <param name="address">The address to lookup for.</param>
        public Domain GetOriginalDomain(Address address)
        {
            _lock.EnterReadLock();
            try
            {
                return _redirector.GetOriginalDomain(address);
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets the original domains of which the given addresses are the redirection targets.
        /// </summary>
        /// <param name="addresses">The addresses to lookup for.</param>
        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            _lock.EnterReadLock();
            try
            {
                // Resolved under one read lock, for the same single-state reason as
                // GetRedirectedDomains.
                return addresses.Select(_redirector.GetOriginalDomain).ToArray();
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        #region Writer write/during reader reads from redirectors
        /// <summary>
        /// Copies the vendor parameters of the first domain onto the second. When the first domain
        /// has no parameters, the second domain is left unchanged.
        /// </summary>
        private static void AssociateDomain(Domain leftManager, Domain rightDomain)
        {
            DefaultSeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", leftManager, rightDomain);
            
            //  now for parameters
            var leftArchiver = leftManager.VendorParameters;

            if (null != leftArchiver)
            {
                rightDomain.AssociateParameters(leftArchiver);
            }
        }
        private static void ClearParameters(Domain e)
        {
            DefaultSeverityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", e);
            // Runs when a redirection ends, undoing the association made in AssociateDomain.
            e.ClearParameters();
        }
        #endregion Writer write/during reader reads from redirectors

        #region Event handlers for context etc
        private void redirector__DomainRedirected(object sender, MappingEventArgs e)
        {
            // The parameters of e.First are associated onto e.Second. In AddMapping, First is the
            // source and Second is the target.
            var toDomain = e.First;
            var fromDomain = e.Second;
            AssociateDomain(toDomain, fromDomain);
        }

        private void redirector__DomainUnredirected(object sender, MappingEventArgs e)
        {
            // Only the target domain (Second) is cleared, because the parameters were associated
            // onto that domain.
            var fromDomain = e.Second;
            ClearParameters(fromDomain);
        }
        #endregion Event handlers for context etc
    }
}
