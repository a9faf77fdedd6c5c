/*
 * Guards a DialogSet of domain redirections with a ReaderWriterLockSlim supplied by the caller,
 * taking the write lock for changes and the read lock for lookups. It subscribes to the set's
 * mapping and unmapping events. When a redirection is added, the source domain's parameters are
 * associated with the target; when one is removed, the target's parameters are cleared. Because
 * those events are raised from inside the set's update calls, this parameter work runs while the
 * write lock is held. JoinComponent and ViewPage reach the same set with no locking.
 */
using PRIRORA.SolraLor.Domains;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// This class holds the domain mapping state. I.e. what domain is currently mapped to what domain (if any). It contains no logic to determine when mappings change.
	/// This supports multi-threaded operation.
	/// </summary>
    internal sealed class DeviceSerializer : IRedirectsDomains
    {
        private readonly DialogSet mappings;
        /// <summary>
        /// Supplied by the caller, so it may be shared with other objects; this class neither
        /// creates nor disposes it.
        /// </summary>
        private readonly ReaderWriterLockSlim mappingLock;



        public DeviceSerializer(BookmarkList domainList, ReaderWriterLockSlim lockSlim) : this(new DialogSet(domainList), lockSlim)
        {
        }

		/// <summary>
		/// Constructor for initializing a sync from a domain set & cloning all domain mappings
		/// </summary>
		/// <param name="domainList"></param>
        /// <param name="lockSlim"></param>
        /// <param name="source"></param>
        public DeviceSerializer(BookmarkList domainList, ReaderWriterLockSlim lockSlim, DeviceSerializer source) : this(new DialogSet(domainList, source.mappings), lockSlim)
        {
        }

        private DeviceSerializer(DialogSet mappingSet, ReaderWriterLockSlim lockSlim)
        {
			mappingLock = lockSlim;
            mappings = mappingSet;
			// These subscriptions tie every accepted mapping and every unmap to the parameter
			// handlers below.
			mappings.valuesID += OnMapped;
			mappings.managerID += OnUnmapped;
		}

        internal static readonly PRIRORA.Severity.SeverityTraceSource rootVersion = Domain.childWrapper;

		#region Public methods used to access and update domain mappings
        List<PRIRORA.SolraLor.Address> IRedirectsDomains.StartRedirection(Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> redirections)
        {
            mappingLock.EnterWriteLock();
            try
            {
                // Returns the addresses from the batch that could not be mapped; mappings accepted
                // earlier in the same batch stay in place.
                return mappings.UpdateOutline(redirections);
            }
            finally
            {
                mappingLock.ExitWriteLock();
            }
        }

        internal List<PRIRORA.SolraLor.Address> JoinComponent(Dictionary<PRIRORA.SolraLor.Address, PRIRORA.SolraLor.Address> redirections)
		{
		    // Same work as StartRedirection but without entering mappingLock, so any
		    // synchronization rests with the caller.
		    return mappings.UpdateOutline(redirections);
		}

        bool IRedirectsDomains.StopRedirection(PRIRORA.SolraLor.Address address)
		{
            mappingLock.EnterWriteLock();
			try
			{
			    return mappings.SaveProcess(address);
			}
			finally
			{
                mappingLock.ExitWriteLock();
			}
		}

        /// <summary>
        /// Unlocked counterpart of StopRedirection.
        /// </summary>
        internal bool ViewPage(PRIRORA.SolraLor.Address address) => mappings.SaveProcess(address);

        public Domain GetRedirectedDomain(PRIRORA.SolraLor.Address address)
        {
            mappingLock.EnterReadLock();
            try
            {
                return mappings.ProcessTemplate(address);
            }
            finally
            {
                mappingLock.ExitReadLock();
            }
        }

        public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
        {
            mappingLock.EnterReadLock();
            try
            {
                // ToArray forces every lookup to run inside the try, before the read lock is
                // released; a lazily returned Select would run only after it.
                return addresses.Select(mappings.ProcessTemplate).ToArray();
            }
            finally
            {
                mappingLock.ExitReadLock();
            }
        }

        public Domain GetOriginalDomain(PRIRORA.SolraLor.Address address)
        {
            mappingLock.EnterReadLock();
            try
            {
                // Looks up by target, yielding the domain that redirects to this address, or the
                // address's own domain if none does.
                return mappings.ReduceDomain(address);
            }
            finally
            {
                mappingLock.ExitReadLock();
            }
        }

        public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
        {
            mappingLock.EnterReadLock();
            try
            {
                return addresses.Select(mappings.ReduceDomain).ToArray();
            }
            finally
            {
                mappingLock.ExitReadLock();
            }
        }

        #endregion

        /// <summary>
		/// Called on DomainMapper pair insertion to associate the parameters of the source domain with the target domain.
		/// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
		private static void ConfigureRedirection(Domain source, Domain target)
        {
            rootVersion.TraceEvent(
				TraceEventType.Verbose, 0,
				"Configuring redirection of parameters from \"{0}\" to \"{1}\"",
				source, target
				);

            PRIRORA.SolraLor.Parameters.Parameter[] parameters = source.EnableToolbar;
            // A source with no parameters leaves the target untouched.
            if (parameters != null)
            {
                target.AssociateParameters(parameters);
            }
        }

        /// <summary>
		/// Called on DomainMapper removal to clear the parameters of the target domain.
		/// </summary>
		/// <param name="target"></param>
		private static void DeconfigureRedirection(Domain target)
		{
			rootVersion.TraceEvent(
                TraceEventType.Verbose, 0, 
                "Deconfiguring redirection of parameters of \"{0}\" ", 
                target
                );

			target.ClearParameters();
		}

		private void OnMapped(object sender, MappingEventArgs args)
        {
            var source = args.First;
            Domain target = args.Second;

			ConfigureRedirection(source, target);
		}

        private void OnUnmapped(object sender, MappingEventArgs args)
        {
			DeconfigureRedirection(args.Second);
		}
    }
}
