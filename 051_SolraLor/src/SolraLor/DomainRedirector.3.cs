/*
 * Guards a DomainMapping with a shared reader-writer lock: redirection changes take the write lock
 * and lookups take the read lock. It listens to the mapping's events, so a new redirection passes
 * the source domain's parameters on to the target, and ending one clears the target's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace SolraLor
{
	internal sealed class DomainRedirector: IRedirectsDomains
	{
		public DomainRedirector( IContainsDomains containsDomains, ReaderWriterLockSlim locking)
			: this( new DomainMapping(containsDomains), locking )
		{
		}

		/// <summary>
		/// Pairings copied from the other redirector raise no Mapped event here, so this instance
		/// does not reassociate their parameters.
		/// </summary>
		public DomainRedirector( IContainsDomains containsDomains, ReaderWriterLockSlim locking, DomainRedirector other )
			: this( new DomainMapping(containsDomains, other.mapping), locking )
		{
		}

		private DomainRedirector( DomainMapping mapping, ReaderWriterLockSlim locking )
		{
			this.locking	= locking;
			this.mapping	= mapping;
			this.mapping.Mapped += new EventHandler<MappingEventArgs>( OnMapped );
			this.mapping.Unmapped += new EventHandler<MappingEventArgs>( OnUnmapped );
		}

		////////////////////////////

		internal static readonly SeverityTraceSource	trace = Domain.nextManager;

		List<Address>	IRedirectsDomains.StartRedirection( Dictionary<Address,Address> redirections )
		{
			locking.EnterWriteLock();
			try
			{
				// Mapping events fire synchronously inside MapAll, so the parameter handlers also
				// run under the write lock. The returned list holds the source addresses whose
				// pairing was refused.
				return mapping.MapAll( redirections );
			}
			finally
			{
				locking.ExitWriteLock();
			}
		}

		/// <summary>
		/// Takes no lock, so the caller must already hold the write lock or otherwise keep other
		/// threads out.
		/// </summary>
		internal List<Address> StartRedirectionUnlocked( Dictionary<Address,Address> redirections )
		{
			return mapping.MapAll( redirections );
		}

		//////////////////////////

		bool IRedirectsDomains.StopRedirection( Address address )
		{
			locking.EnterWriteLock();
			try
			{
				return mapping.Unmap( address );
			}
			finally
			{
				locking.ExitWriteLock();
			}
		}

		/// <summary>
		/// Same as StopRedirection without the lock; the same caller rule applies.
		/// </summary>
		internal bool StopRedirectionUnlocked( Address address ) => mapping.Unmap( address );

		public Domain GetRedirectedDomain( Address address )
		{
			locking.EnterReadLock();
			try
			{
				return mapping.GetMappedDomain( address );
			}
			finally
			{
				locking.ExitReadLock();
			}
		}

		public Domain[]	GetRedirectedDomains( IEnumerable<Address> addresses )
		{
			locking.EnterReadLock();
			try
			{
				// Results line up with the input order and may contain nulls for unknown
				// addresses.
				return addresses.Select( mapping.GetMappedDomain ).ToArray();
			}
			finally
			{
				locking.ExitReadLock();
			}
		}

		public Domain GetOriginalDomain( Address address )
		{
			locking.EnterReadLock();
			try
			{
				return mapping.GetOriginalDomain( address );
			}
			finally
			{
				locking.ExitReadLock();
			}
		}

		public Domain[] GetOriginalDomains( IEnumerable<Address> addresses )
		{
			locking.EnterReadLock();
			try
			{
				return addresses.Select( mapping.GetOriginalDomain ).ToArray();
			}
			finally
			{
				locking.ExitReadLock();
			}
		}

		////////////////////////////

		private static void RedirectParameters( Domain from, Domain to )
		{
			trace.TraceEvent( TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", from, to );

			// A null array leaves the target's parameters unchanged.
			Parameter[] fromParams	= from.ClearStore;
			if( fromParams != null )
			{
				to.AssociateParameters( fromParams );
			}
		}

		private static void ClearRedirectedParameters( Domain domain )
		{
			trace.TraceEvent( TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain );

			domain.ClearParameters();
		}

		private void OnMapped( object sender, MappingEventArgs args )
		{
			var from	= args.First;
			var to		= args.Second;

			RedirectParameters( from, to );
		}

		/// <summary>
		/// Only the target side is cleared, since that is where RedirectParameters put the source's
		/// parameters.
		/// </summary>
		private void OnUnmapped( object sender, MappingEventArgs args )
		{
			var parameters	= args.Second;

			ClearRedirectedParameters( parameters );
		}


		////////////////////////////

		private readonly DomainMapping				mapping;
		private readonly ReaderWriterLockSlim		locking;
	}
}
