/*
 * Puts a shared ReaderWriterLockSlim around a redirection table. StartRedirection and
 * StopRedirection take the write lock, lookups take the read lock, and LinkInternal and
 * UnlinkInternal take no lock at all. Subscribing to the table's events ties parameters to links:
 * accepting a link makes the target domain take the source's parameters, and removing one clears
 * the target's parameters.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
	internal sealed class WindowSetServerLayout : IRedirectsDomains
	{
		#region Fields and Constructors

		internal static readonly SeverityTraceSource Log = Domain.syncObjectList;

		private readonly ToolbarSiteServerLayout _enclosedRedirection;
		private readonly ReaderWriterLockSlim _lock;

        public WindowSetServerLayout(DeploymentEventArgsServerLayout domains, ReaderWriterLockSlim lockInstance)
            : this(new ToolbarSiteServerLayout(domains), lockInstance)
        {
			
		}

		/// <summary>
		/// Carries an existing instance's pairs onto a new domain collection; copying raises no
		/// Linked event, so parameters are not associated again for those pairs.
		/// </summary>
		public WindowSetServerLayout(DeploymentEventArgsServerLayout domains, ReaderWriterLockSlim lockInstance, WindowSetServerLayout redirections):
            this(new ToolbarSiteServerLayout(domains, redirections._enclosedRedirection), lockInstance)
		{
		}

		/// <summary>
		/// Each public constructor passes a newly built table, so this instance starts as its only
		/// subscriber.
		/// </summary>
		private WindowSetServerLayout(ToolbarSiteServerLayout redirections, ReaderWriterLockSlim lockInstance)
		{
		    this._lock = lockInstance;
		    this._enclosedRedirection = redirections;
			_enclosedRedirection.Linked += OnLinked;
			_enclosedRedirection.Unlinked += OnUnlinked;
		}

        #endregion

		#region IRedirectsDomains Members

        //redirect from original to redirected domains
        List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> redirects)
		{
			// The write lock also covers the Linked handlers, so parameters are associated before
			// readers can see the new link.
			_lock.EnterWriteLock();
		    try
		    {
		        return _enclosedRedirection.LinkAll(redirects);
		    }
		    finally
		    {
		        _lock.ExitWriteLock();
		    }
		}

        /// <summary>
        /// Same work as StartRedirection without locking, so the caller must already serialize
        /// access to the table.
        /// </summary>
        internal List<Address> LinkInternal(Dictionary<Address, Address> redirects)
        {
            return _enclosedRedirection.LinkAll(redirects);
        }

        bool IRedirectsDomains.StopRedirection(Address address)
		{
			_lock.EnterWriteLock();
		    try
		    {
		        return _enclosedRedirection.Unlink(address);
		    }
		    finally
		    {
		        _lock.ExitWriteLock();
		    }
		}

        /// <summary>
        /// Same work as StopRedirection without locking, under the same rule for callers.
        /// </summary>
        internal bool UnlinkInternal(Address address)
        {
            return _enclosedRedirection.Unlink(address);
		}

        public Domain GetRedirectedDomain(Address address)
		{
			_lock.EnterReadLock();
			try
			{
				return _enclosedRedirection.GetRedirectedAddress(address);
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}

		public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses)
		{
			_lock.EnterReadLock();
			try
			{
				// Resolves every address under one read lock, so the results reflect a single
				// state of the table, in input order.
				return addresses.Select(_enclosedRedirection.GetRedirectedAddress).ToArray();
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}

		public Domain GetOriginalDomain(Address address)
		{
			_lock.EnterReadLock();
			try
			{
				return _enclosedRedirection.GetOriginalAddress(address);
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}

		public Domain[] GetOriginalDomains(IEnumerable<Address> addresses)
		{
			_lock.EnterReadLock();
			try
			{
				return addresses.Select(_enclosedRedirection.GetOriginalAddress).ToArray();
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}

        /// <summary>
        /// The target takes the source's ToggleOutline parameters; a null array leaves the target
        /// unchanged.
        /// </summary>
        private static void ConfigureRedirection(Domain from, Domain to)
		{
			Log.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", from, to);

			//configure the to-domain to delegate it's parameters to the from-domain
			Parameter[] parameters = from.ToggleOutline;
			if( parameters != null )
			{
				to.AssociateParameters(parameters);
			}
		}

        private static void DeconfigureRedirection(Domain domain)
		{
			Log.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);
			domain.ClearParameters();
		}

		#endregion


        #region Custom events

        private void OnLinked(object sender, MappingEventArgs e)
        {
            var original = e.First;
			var redirected = e.Second;

            ConfigureRedirection(original, redirected);
        }


        /// <summary>
        /// Only the target's parameters are cleared; the source domain keeps its own.
        /// </summary>
        private void OnUnlinked(object sender, MappingEventArgs e)
        {
			var redirected = e.Second;

            DeconfigureRedirection(redirected);
        }

        #endregion
    }
}
