/*
 * Wraps a WindowSettingsDatabaseEditor with a ReaderWriterLockSlim to expose domain redirection
 * through IRedirectsDomains: starting or stopping a redirection takes the write lock, and lookups
 * take the read lock. Each accepted mapping raises variableHandle, and HandleMapped copies the
 * source domain's parameters onto the target. Each unmapping raises idAvailable, and
 * HandleUnmapped clears the target's parameters. These handlers run synchronously inside the
 * mapping call, so when the call comes through the interface they run while the write lock is
 * held.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
    /// <summary>
    /// A class that manages a redirection of domains.
    /// </summary>
    internal sealed class FileServiceDatabaseEditor : IRedirectsDomains
    {
        /// <summary>
        /// Holds the forward and reverse address maps; it is owned by this instance and subscribed
        /// to in the constructor.
        /// </summary>
        private readonly WindowSettingsDatabaseEditor mappings;
        /// <summary>
        /// Passed in by the caller, so it may be shared with other objects that guard the same
        /// domains.
        /// </summary>
        private readonly ReaderWriterLockSlim rwLock;
        #region Constructors
        /// <summary>
        /// Create a new <see cref="FileServiceDatabaseEditor"/> instance.
        /// </summary>
        /// <param name="domainsManager">The manager from which the redirected <see cref="Domain"/>s are obtained.</param>
        /// <param name="lockSlim">The lock that guards the redirections.</param>
        public FileServiceDatabaseEditor(FormInvokerDatabaseEditor domainsManager, ReaderWriterLockSlim lockSlim) : this(new WindowSettingsDatabaseEditor(domainsManager), lockSlim)
        {
        }

        /// <summary>
        /// Starts from a copy of another redirector's mappings, resolved through a new manager. The
        /// copy raises no variableHandle events, so parameters are not reconfigured for the copied
        /// pairs.
        /// </summary>
        public FileServiceDatabaseEditor(FormInvokerDatabaseEditor domainsManager, ReaderWriterLockSlim lockSlim, FileServiceDatabaseEditor domainRedirector) : this(new WindowSettingsDatabaseEditor(domainsManager, domainRedirector.mappings), lockSlim)
        {
        }

        /// <summary>
        /// Create a new <see cref="FileServiceDatabaseEditor"/> instance.
        /// </summary>
        /// <param name="mappings">The redirections to manage.</param>
        /// <param name="lockSlim">The lock that guards the redirections.</param>
        private FileServiceDatabaseEditor(WindowSettingsDatabaseEditor mappings, ReaderWriterLockSlim lockSlim)
        {
            rwLock = lockSlim;
            this.mappings = mappings;

            // Subscribes after the mappings exist, so only mappings added later trigger parameter
            // configuration.
            this.mappings.variableHandle += HandleMapped;
            this.mappings.idAvailable += HandleUnmapped;
        }
        #endregion

        /// <summary>
        /// Shares the trace source of Domain, so these messages appear in the same log.
        /// </summary>
        internal static readonly SeverityTraceSource outputID = Domain.rootTimerAndfirstLog;

        #region IRedirectsDomains Members
        /// <summary>
        /// Returns the keys of the pairs that were refused. For example, if A→B is accepted first,
        /// C→A is then refused because A is already mapped, and the list holds C.
        /// </summary>
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> domainRedirection)
        {
            rwLock.EnterWriteLock();
            try
            {
                return mappings.TestEmulator(domainRedirection);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Same as StartRedirection, but does not enter the lock.
        /// </summary>
        internal List<Address> JoinCondition(Dictionary<Address, Address> domainRedirection)
        {
            return mappings.TestEmulator(domainRedirection);
        }

        /// <summary>
        /// True if the address was either the source or the target of a redirection; removing it
        /// clears the target's parameters through HandleUnmapped.
        /// </summary>
        bool IRedirectsDomains.StopRedirection(Address redirectedDomainAddress)
        {
            rwLock.EnterWriteLock();
            try
            {
                return mappings.DisconnectToolbox(redirectedDomainAddress);
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Same as StopRedirection, but does not enter the lock.
        /// </summary>
        internal bool SortStream(Address redirectedDomainAddress)
        {
            return mappings.DisconnectToolbox(redirectedDomainAddress);
        }

        /// <summary>
        /// Follows the forward map, so for a source address this returns its target; unmapped
        /// addresses resolve to their own domain.
        /// </summary>
        public Domain GetRedirectedDomain(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                return mappings.ExtractBuilder(address);
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }
        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            rwLock.EnterReadLock();
            try
            {
                return addresses.Select(mappings.ExtractBuilder).ToArray();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Follows the reverse map, so for a target address this returns its source; unmapped
        /// addresses resolve to their own domain.
        /// </summary>
        public Domain GetOriginalDomain(Address address)
        {
            rwLock.EnterReadLock();
            try
            {
                return mappings.CloneQueue(address);
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }
        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            rwLock.EnterReadLock();
            try
            {
                return addresses.Select(mappings.CloneQueue).ToArray();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }
        #endregion

        private static void ConfigureRedirection(Domain source, Domain target)
        {
            outputID.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);

            // A null parameter array leaves the target untouched rather than associating nothing.
            Parameter[] parameters = source.BuildPageAndExtractControl;
            if (parameters != null) target.AssociateParameters(parameters);
        }
        private static void DeconfigureRedirection(Domain domain)
        {
            outputID.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);

            domain.ClearParameters();
        }

        private void HandleMapped(object sender, MappingEventArgs e)
        {
            Domain source = e.First;
            Domain target = e.Second;

            ConfigureRedirection(source, target);
        }
        /// <summary>
        /// Only the target (Second) is cleared, because ConfigureRedirection only changes the
        /// target.
        /// </summary>
        private void HandleUnmapped(object sender, MappingEventArgs e)
        {
            DeconfigureRedirection(e.Second);
        }
    }
}
